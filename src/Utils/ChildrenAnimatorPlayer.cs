/*
 * Fires the "play" trigger on the direct child named "Animation_" plus the id, so id 3 finds
 * "Animation_3". Nothing happens if that child is missing.
 */
using UnityEngine;

namespace Kiss.Utils
{
	public class ChildrenAnimatorPlayer : MonoBehaviour 
	{
        public void Play(int id)
        {
            Transform child = transform.Find("Animation_" + id);
            if (child != null)
            {
                child.GetComponent<Animator>().SetTrigger("play");
            }
        }
    }
}
