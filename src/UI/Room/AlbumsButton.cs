/*
 * Publishes the last awakened AlbumsButton as a static instance, which becomes null when any
 * instance is destroyed.
 */
using UnityEngine;

namespace Kiss.UI.Room
{
    public class AlbumsButton : MonoBehaviour
    {
        public static AlbumsButton instance { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }
    } 
}
