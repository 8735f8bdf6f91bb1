/*
 * Shows a header popup announcing a reward received for watching an ad. Show picks an icon sprite
 * and an inline image token for the product type, and fills a localized message in which the count
 * is highlighted. It then starts a timer coroutine that hides the popup. The slide-in, slide-out
 * and swipe behaviour comes from IHeaderPopup, whose visible setter activates the object.
 */
using System.Collections;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class AdsRewardPopup : IHeaderPopup
    {
        [SerializeField] private ImageEx _icon;
        [SerializeField] private TextWithImages _text;

        [Header("Icons")]
        [SerializeField] private SpriteRef _coin;
        [SerializeField] private SpriteRef _kick;
        [SerializeField] private SpriteRef _chance;
        [SerializeField] private SpriteRef _wheel;

        public void Show(ProductType type, ulong count, float time)
        {
            visible = true;
            // Product types not handled by the switch leave this empty, so {product} is removed
            // from the text and the icon keeps whatever sprite it had before.
            string productImage = string.Empty;

            switch (type)
            {
                case ProductType.Coins:
                    _icon.sprite = _coin;
                    productImage = ":coins:";
                    break;
                case ProductType.Kick:
                    _icon.sprite = _kick;
                    productImage = ":kick:";
                    break;
                case ProductType.Chance:
                    _icon.sprite = _chance;
                    productImage = ":chance:";
                    break;
                case ProductType.WheelOfFortune:
                    _icon.sprite = _wheel;
                    productImage = ":wheel:";
                    break;
            }

            // The count is wrapped in rich-text color and bold tags; for count 5 the placeholder
            // becomes "<color=#ed0c4e><b>5</b></color>".
            _text.textWithImages = LocalizationData.instance.GetString("ads_reward_popup_2", "You get {count}{product} for viewing").Replace("{count}", "<color=#ed0c4e><b>" + count + "</b></color>").Replace("{product}", productImage);

            // Cancels the timer from an earlier Show, so showing again restarts the countdown
            // instead of letting the older timer hide the new content early.
            StopAllCoroutines();
            StartCoroutine(TimerLoop(time));
        }

        public void OnClosePressed()
        {
            StopAllCoroutines();
            visible = false;
        }

        private IEnumerator TimerLoop(float time)
        {
            // The loop waits in 0.2 s steps until time drops to zero or below, so the popup stays
            // up for about time seconds rounded up to a step. A time of zero or less sets visible
            // to false at once, inside Show itself, because the coroutine body runs to its first
            // yield synchronously.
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
