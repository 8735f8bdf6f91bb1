/*
 * Holds two small behaviours. One keeps its GameObject alive across scene loads, and the other
 * moves its object each frame to another transform's position plus a fixed world offset.
 */
using UnityEngine;
using Kiss;

namespace Kiss.Utils
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        void Awake()
        {
            GameObject.DontDestroyOnLoad(gameObject);
        }
    }

    public class FollowTransform : MonoBehaviour
    {
        public Transform followTransform;
        public Vector3 offset; 

        void Update()
        {
            // With no target set, the object stays where it is.
            if(followTransform != null)
            {
                transform.position = followTransform.position + offset;
            }
        }
    }
}
