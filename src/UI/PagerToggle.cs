/*
 * Page indicator image that shows the off sprite from Awake and switches between the on and off
 * sprites whenever SetOn is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI {
    [RequireComponent(typeof(Image))]
    public class PagerToggle : MonoBehaviour {
        [SerializeField]
        private SpriteRef _offSprite;

        [SerializeField]
        private SpriteRef _onSprite;

        private ImageEx _sourceImage;

        private void Awake() {
            _sourceImage = GetComponent<ImageEx>();
            _sourceImage.sprite = _offSprite;
        }

        public void SetOn(bool on) {
            _sourceImage.sprite = on ? _onSprite : _offSprite;
        }
    }
}
