/*
 * Deactivates its object in Awake unless SystemInfoEx reports an allowed operating system.
 */
using UnityEngine;

namespace Kiss.Utils
{
    public class HideElementForOutdatedSystem : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(SystemInfoEx.isAllowedOperatingSystem());
        }
    }
}
