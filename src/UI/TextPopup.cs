/*
 * Header popup that shows given text and hides after about the given number of seconds, or when
 * Hide or the close button is used.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class TextPopup : IHeaderPopup
    {
        [SerializeField] private TextWithImages _text;

        public void Show(string text, float time)
        {
            visible = true;
            _text.textWithImages = text;

            StopAllCoroutines();
            StartCoroutine(TimerLoop(time));
        }

        public void OnClosePressed()
        {
            Hide();
        }

        public void Hide()
        {
            // Stops the countdown before hiding, so a stale timer cannot act later; the base
            // Update then slides the popup out.
            StopAllCoroutines();
            visible = false;
        }

        private IEnumerator TimerLoop(float time)
        {
            float step = 0.2f;
            while (time > 0)
            {
                time -= step;
                yield return new WaitForSeconds(step);
            }
            visible = false;
        }
    }    
}
