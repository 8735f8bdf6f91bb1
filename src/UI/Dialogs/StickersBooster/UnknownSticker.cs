/*
 * Drives one face-down card in the stickers booster dialog: it starts covered, flips to reveal a
 * sticker icon with a rarity badge, and can flip back to covered for a new set. Initialize sets
 * the candidate sticker list and resets or animates the card back to covered; Uncover records the
 * drawn sticker and starts the reveal. Both start coroutines that share the _animation handle, and
 * each call stops the running one first so two flips never run at once. Both flips read their
 * timing and curves from the owning dialog view's stickersAnim settings.
 */
using Kiss.Albums;
using Kiss.Config;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using System.Collections;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs.StickersBooster {
    [RequireComponent(typeof(CanvasGroup))]
    public class UnknownSticker : MonoBehaviour {
        [SerializeField]
        private ImageEx _unknownImage;

        [SerializeField]
        private RawImage _image;

        [SerializeField]
        private Text _rarenessText;

        [SerializeField]
        private ImageEx _rarenessImage;

        [SerializeField]
        private SpriteRef _commonSprite;

        [SerializeField]
        private SpriteRef _rareSprite;

        [SerializeField]
        private SpriteRef _legendarySprite;

        [SerializeField]
        private StickersBoostersDialogView _dialogView;

        /// <summary>
        /// Set by Uncover and cleared by Initialize; while false, a click opens the popup listing
        /// the possible stickers.
        /// </summary>
        private bool _uncovered;
        private bool _visible;
        /// <summary>
        /// Handle of the running flip coroutine, kept so that a new Initialize or Uncover can stop
        /// it before starting another.
        /// </summary>
        private Coroutine _animation;
        private CanvasGroup _canvasGroup;
        private RectTransform _rectTransform;
        /// <summary>
        /// Remote icon reference requested at the start of the reveal and dropped when the card
        /// flips back.
        /// </summary>
        private RemoteTexture.Reference _texture;
        /// <summary>
        /// Resting position captured when a flip starts; the up-down curve offset is added to it
        /// each frame, so the card bobs around where it was.
        /// </summary>
        private Vector2 _anchoredPos;

        /// <summary>
        /// Candidate stickers shown in the click popup; null means the card is hidden.
        /// </summary>
        public ReadOnlyCollection<int> stickers { get; private set; }

        public UnknownStrickers.Rarity rarity { get; private set; }

        public int stickerId { get; private set; }

        /// <summary>
        /// A null list hides the card. A card that already showed a list, with firstTime false,
        /// flips back after animationDelay; otherwise it snaps to covered with full alpha.
        /// </summary>
        public void Initialize(ReadOnlyCollection<int> stickers, float animationDelay, bool firstTime) {
            if (_animation != null) {
                StopCoroutine(_animation);
            }

            // True when no list was set before, so there is no revealed face to animate away and
            // the reset must be instant.
            bool instantHide = this.stickers == null;
            this.stickers = stickers;

            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();
            _anchoredPos = _rectTransform.anchoredPosition;

            if (firstTime || instantHide) {
                _rectTransform.eulerAngles = Vector3.zero;
                _unknownImage.enabled = true;
                _image.enabled = false;
            }

            if (stickers != null) {
                // The object must be active before StartCoroutine, because Unity cannot start
                // coroutines on an inactive GameObject.
                gameObject.SetActive(true);

                if (!firstTime && !instantHide) {
                    _animation = StartCoroutine(AnimateToInitial((this.stickers == null), animationDelay));
                } else {
                    _rarenessImage.gameObject.SetActive(false);
                    _canvasGroup.alpha = 1;
                }
            } else {
                gameObject.SetActive(false);
            }

            _uncovered = false;
        }

        /// <summary>
        /// The id and rarity are stored and _uncovered is set even when the card is hidden; only
        /// the flip is skipped then.
        /// </summary>
        public void Uncover(StickerWithRarity sticker, float animationDelay) {
            stickerId = sticker.id;
            rarity = sticker.rarity;

            if (_animation != null) {
                StopCoroutine(_animation);
            }

            if (stickers != null) {
                _animation = StartCoroutine(AnimateToUncovered(stickerId, animationDelay));
            }
            _uncovered = true;
        }

        /// <summary>
        /// Flies one copy of the icon of the sticker from the last Uncover, starting from the
        /// revealed image.
        /// </summary>
        public void AnimatePickup() {
            if (stickers == null) {
                return;
            }

            string iconUrl = SingletonMonoBehaviour<GameConfig>.instance.albums.GetStickerIconURL(stickerId, true);
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(iconUrl, "albumsSticker", _image.rectTransform, 1, null);
        }

        /// <summary>
        /// rarity holds the value from the most recent Uncover, or the enum default before any;
        /// Common is the fallback label.
        /// </summary>
        public void OnClicked() {

            if (!_uncovered) {
                var description = LocalizationData.instance.GetString("unity_stickers_booster_dialog_common_sticker", "Common");
                
                if(rarity == UnknownStrickers.Rarity.Rare) {
                    description = LocalizationData.instance.GetString("unity_stickers_booster_dialog_rare_sticker", "Rare");
                } else if (rarity == UnknownStrickers.Rarity.Legendary) {
                    description = LocalizationData.instance.GetString("unity_stickers_booster_dialog_legendary_sticker", "Legendary");
                }
                _dialogView.ShowStickersPopup(_rectTransform.GetScreenRect(), description, stickers);
            }
        }

        /// <summary>
        /// A rarity other than these three leaves the badge sprite and text unchanged.
        /// </summary>
        private void UpdateRaritySticker() {
            if (rarity == UnknownStrickers.Rarity.Common) {
                _rarenessImage.sprite = _commonSprite.sprite;
                _rarenessText.text = LocalizationData.instance.GetString("unity_stickers_booster_dialog_common_sticker", "Common");
            }
            else if (rarity == UnknownStrickers.Rarity.Rare) {
                _rarenessImage.sprite = _rareSprite.sprite;
                _rarenessText.text = LocalizationData.instance.GetString("unity_stickers_booster_dialog_rare_sticker", "Rare");
            }
            else if (rarity == UnknownStrickers.Rarity.Legendary) {
                _rarenessImage.sprite = _legendarySprite.sprite;
                _rarenessText.text = LocalizationData.instance.GetString("unity_stickers_booster_dialog_legendary_sticker", "Legendary");
            }
        }

        /// <summary>
        /// Flips the card from its revealed face back to the unknown face after animationDelay,
        /// fading alpha toward 0 when hide is true and toward 1 otherwise.
        /// </summary>
        private IEnumerator AnimateToInitial(bool hide, float animationDelay) {
            yield return new WaitForSeconds(animationDelay);

            gameObject.SetActive(true);
            _anchoredPos = _rectTransform.anchoredPosition;

            float time = 0f;

            float beginAlpha = _canvasGroup.alpha;
            float endAlpha = (hide) ? 0f : 1f;

            bool imageChanged = false;

            while (time < _dialogView.stickersAnim.animationTime) {

                time += Time.deltaTime;

                float coef = Mathf.Clamp01(time / _dialogView.stickersAnim.animationTime);

                // The rotation curve is read backwards, so a curve rising from 0 to 1 turns the
                // card from 180 to 0 degrees, undoing the reveal.
                float yAngle = 180f * _dialogView.stickersAnim.rotateCurve.Evaluate(1f - coef);
                float yPos =  _dialogView.stickersAnim.upDownCurve.Evaluate(coef);

                _rectTransform.localEulerAngles = Vector3.up * yAngle;
                _rectTransform.anchoredPosition = _anchoredPos + Vector2.up * yPos;

                // Alpha fades from its current value, so a flip interrupted partway continues
                // smoothly; e.g. with animationTime 0.5 and time 0.3, coef is 0.6 and alpha is 60%
                // of the way to endAlpha.
                _canvasGroup.alpha = Mathf.Lerp(beginAlpha, endAlpha, coef);

                // The faces swap once, past the midpoint, where the card is near edge-on and the
                // swap is hard to see.
                if (!imageChanged && coef > 0.5f) {
                    _unknownImage.enabled = true;
                    _image.enabled = false;

                    _rarenessImage.transform.localEulerAngles = Vector3.zero;
                    _rarenessImage.gameObject.SetActive(false);
                    imageChanged = true;
                }

                yield return new WaitForEndOfFrame();
            }

            // The handle is cleared only after the loop finishes, so a stopped coroutine leaves it
            // set until the next call replaces it.
            _texture = null;
            _animation = null;

            if (hide) {
                gameObject.SetActive(false);
            }

            Debug.Log("AnimateToInitial finished at " + Time.time);
        }

        /// <summary>
        /// Reveals the sticker after animationDelay, turning the card 0 to 180 degrees and fading
        /// alpha up to 1.
        /// </summary>
        private IEnumerator AnimateToUncovered(int stickerId, float animationDelay) {
            yield return new WaitForSeconds(animationDelay);

            _anchoredPos = _rectTransform.anchoredPosition;
            // The download starts before the flip, so the icon can load while the card turns.
            _texture = RemoteTexture.GetTexture(SingletonMonoBehaviour<GameConfig>.instance.albums.GetStickerIconURL(stickerId, true), gameObject);

            float time = 0f;

            float beginAlpha = _canvasGroup.alpha;
            float endAlpha = 1f;

            bool imageChanged = false;

            while (time < _dialogView.stickersAnim.animationTime) {

                time += Time.deltaTime;

                float coef = Mathf.Clamp01(time / _dialogView.stickersAnim.animationTime);

                float yAngle = 180f * _dialogView.stickersAnim.rotateCurve.Evaluate(coef);
                float yPos =  _dialogView.stickersAnim.upDownCurve.Evaluate(coef);

                _rectTransform.localEulerAngles = Vector3.up * yAngle;
                _rectTransform.anchoredPosition = _anchoredPos + Vector2.up * yPos;

                _canvasGroup.alpha = Mathf.Lerp(beginAlpha, endAlpha, coef);

                // At the midpoint the sticker face replaces the unknown image; the texture is
                // assigned only if it has already arrived.
                if (!imageChanged && coef > 0.5f) {
                    _unknownImage.enabled = false;
                    _image.enabled = true;

                    if (_texture.isReady) {
                        _image.texture = _texture.texture;
                    }

                    // The badge is turned 180 degrees inside a card that is itself turned 180,
                    // which cancels the mirroring so its text reads correctly.
                    _rarenessImage.transform.localEulerAngles = Vector3.up * 180f;
                    _rarenessImage.gameObject.SetActive(true);
                    UpdateRaritySticker();
                    imageChanged = true;
                }

                yield return new WaitForEndOfFrame();
            }

            // After the flip, waits frame by frame for a slow download and then sets the icon;
            // _animation stays set until this finishes.
            while(!_texture.isReady) {
                yield return new WaitForEndOfFrame();
            }
            _image.texture = _texture.texture;

            _animation = null;
        }
    }
}
