/*
 * Sets a name label and a pair of icons, then one frame later decides from the laid-out rectangles
 * whether to show a splitter and a fader. SetNameWithFader is the entry point: it sets the text
 * and icons first, then starts the two measuring coroutines. Each coroutine yields a frame before
 * reading any rect, so the measurements see the new text and icon sizes.
 */
namespace Kiss.UI
{
    using System.Collections;

    using Kiss.Artifacts;
    using Kiss.Config;
    using Kiss.Utils;

    using Mellemex.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Name with faders percieve from left and right sides
    /// </summary>
    public class NameFader : MonoBehaviour
    {
        /// <summary>
        /// Name text container
        /// </summary>
        [SerializeField]
        private Text _nameText;

        /// <summary>
        /// ImageLeft container
        /// </summary>
        [SerializeField]
        private RemoteRawImage _leftImage;

        /// <summary>
        /// ImageRight container
        /// </summary>
        [SerializeField]
        private RemoteRawImage _rightImage;

        /// <summary>
        /// Left fader object container
        /// </summary>
        [SerializeField]
        private GameObject _fader;

        /// <summary>
        /// Splitter object container
        /// </summary>
        [SerializeField]
        private GameObject _splitter;

        /// <summary>
        /// Faders delta size
        /// </summary>
        private const float _delta = 0.5f;

        /// <summary>
        /// Field of max available container
        /// </summary>
        private RectTransform _maxContainer;

        /// <summary>
        /// Set name on plate
        /// </summary>
        public void SetNameWithFader(string name, ExpiredGood iconGood, IconSize size = IconSize.Small)
        {
            // Text and icons are set before the coroutines start because both of them measure the
            // result.
            this.SetName(name);
            this.SetIcon(iconGood, size);

            // StartCoroutine needs an active object, so while this object is inactive the splitter
            // and fader keep their previous state.
            if (this._splitter != null && this.gameObject != null && this.gameObject.activeInHierarchy) 
            {
                StartCoroutine(this.SetSplitter());
            }

            if (this._fader != null && this.gameObject != null && this.gameObject.activeInHierarchy) 
            {
                StartCoroutine(this.SetFader());
            }
        }

        /// <summary>
        /// Set call to plate valirable
        /// </summary>
        private void SetName(string name)
        {
            this._nameText.text = name;
        }

        /// <summary>
        /// Set flip icon
        /// </summary>
        private void SetIcon(ExpiredGood iconGood, IconSize size)
        {
            // A null good resets and hides both images.
            if (iconGood == null)
            {
                this._leftImage.Reset();
                this._rightImage.Reset();
                this._leftImage.gameObject.SetActive(false);
                this._rightImage.gameObject.SetActive(false);
                return;
            }

            // Without an inventory config the images are still activated, but no URL is loaded
            // into them.
            if (SingletonMonoBehaviour<GameConfig>.instance.inventory != null)
            {
                string iconUrl = SingletonMonoBehaviour<GameConfig>.instance.inventory.GetIconUrl(iconGood.id, size);

                this._leftImage.Load(iconUrl, 0.3f);
                this._rightImage.Load(iconUrl, 0.3f);
            }

            this._leftImage.gameObject.SetActive(true);
            this._rightImage.gameObject.SetActive(true);

            if (SingletonMonoBehaviour<GameConfig>.instance.inventory != null && SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup != null) 
            {
                var need = SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup.FindItem(iconGood.id);

                // When the id has no entry, the right image keeps whatever scale it had before.
                if (need != null)
                {
                    // A negative x scale mirrors the right icon.
                    var itemReflaction = SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup.FindItem(iconGood.id).isInverse ? 
                        new Vector3(-1f, 1f, 1f) : 
                            Vector3.one;

                    this._rightImage.rectTransform.localScale = itemReflaction;
                }
            }
        }

        /// <summary>
        /// Check if splitter need to activate
        /// </summary>
        private IEnumerator SetSplitter()
        {
            // Waits one frame so the layout reflects the new content.
            yield return null;

            RectTransform rightImageRect = this._rightImage.GetComponent<RectTransform>();

            RectTransform maxContainer = this.GetComponent<RectTransform>();

            // The splitter turns on once the right image's right edge plus 1 exceeds this object's
            // width. With width 200 and xMax 199.5, 200.5 > 200 turns it on.
            this._splitter.SetActive(rightImageRect.GetRectRelativeToParent().xMax + 1f > maxContainer.rect.width);
        }

        /// <summary>
        /// Check if fader need to activate
        /// </summary>
        private IEnumerator SetFader()
        {
            yield return null;

            var textContainer = this._nameText.transform.parent as RectTransform;

            // The offset is the left image's width plus 0.5 when that image is active, otherwise
            // 0.5. A 40-wide image gives 40.5.
            var offset = this._leftImage.gameObject.activeSelf ? 
                this._leftImage.rectTransform.rect.width + NameFader._delta :
                    NameFader._delta;

            // The fader shows when the text container's left edge is at or left of that offset.
            this._fader.SetActive(textContainer.GetRectRelativeToParent().xMin <= offset);
        }
    }
}
