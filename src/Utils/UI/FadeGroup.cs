/*
 * Drives a serialized list of fade components together. Fade, Show and FadeImmidiately forward the
 * call only to members that are active and enabled; with overrideFadeDuration the group's
 * _duration replaces each member's own. inProgress is true while any member is still fading. A
 * member that is already fading still ignores a new Fade or Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.Utils.UI
{
    public class FadeGroup : MonoBehaviour
    {
        [SerializeField] bool overrideFadeDuration;

        [SerializeField] float _duration;

        /// <summary>
        /// Combines every member's flag with OR; an empty list gives false.
        /// </summary>
        public bool inProgress
        {
            get
            {
                bool result = false;

                foreach (IFadeComponent fade in fades)
                {
                    result = result || fade.inProgress;
                }

                return result;
            }
        }

        IEnumerator test()
        {
            while (true)
            {
                Fade();
                yield return new WaitForSeconds(3);
                Show();
                yield return new WaitForSeconds(3);
            }
        }

        [SerializeField] List<IFadeComponent> fades = new List<IFadeComponent>();

        public void Fade()
        {
            foreach (IFadeComponent fade in fades)
            {
                if (fade.isActiveAndEnabled)
                {
                    if (overrideFadeDuration)
                    {
                        fade.Fade(_duration);
                    }
                    else
                    {
                        fade.Fade();
                    }
                }
            }
        }

        public void Show()
        {
            foreach (IFadeComponent fade in fades)
            {
                if (fade.isActiveAndEnabled)
                {
                    if (overrideFadeDuration)
                    {
                        fade.Show(_duration);
                    }
                    else
                    {
                        fade.Show();
                    }
                }
            }
        }

        public void FadeImmidiately()
        {
            foreach (IFadeComponent fade in fades)
            {
                if (fade.isActiveAndEnabled)
                {
                    fade.FadeImmidiately();
                }
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect later calls.
        /// </summary>
        public List<IFadeComponent> GetFades()
        {
            return fades;
        }

        public void RemoveFade(IFadeComponent fade)
        {
            fades.Remove(fade);
        }

        /// <summary>
        /// Stops only coroutines started on this group; members' fades run on their own components.
        /// </summary>
        void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
