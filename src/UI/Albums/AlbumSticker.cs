/*
 * One album sticker cell. Initialize loads the sticker icon, dims and grays it when the player
 * owns none, and shows the new badge. It also keeps a callback, which OnPressed calls with this
 * cell.
 */
using UnityEngine;
using Kiss.Albums;
using Kiss.Config;
using System;

namespace Kiss.UI.Albums
{
    public class AlbumSticker : MonoBehaviour
    {
        [SerializeField] private RemoteRawImage _image;
        [SerializeField] private float _disabledAlpha = 0.8f;
        [SerializeField] private GameObject _newIcon;
        [SerializeField] private Material _grayscale;

        Action<AlbumSticker> _onPressed;

        public Sticker sticker { get; private set; }
        public RectTransform imageRectTransform { get { return _image.rectTransform; } }

        public void Initialize(Sticker sticker, int collectedCount, bool isNew, Action<AlbumSticker> onPressed)
        {
            _onPressed = onPressed;
            this.sticker = sticker;

            _image.Load(GameConfig.instance.albums.GetStickerIconURL(sticker.id, true), 0.3f);
            // Owned stickers (count above zero) drop the material and get alpha 1; unowned ones
            // use the grayscale material and _disabledAlpha.
            _image.rawImage.material = collectedCount > 0 ? null : _grayscale ;
            _image.rawImage.color = new Color(1, 1, 1, collectedCount > 0 ? 1 : _disabledAlpha);

            _newIcon.SetActive(isNew);

            var button = _image.GetComponent<UnityEngine.UI.Button>();
            if (button != null)
            {
                // The button's normal tint is set to the same color as the image, so its idle
                // state matches the dimmed or full look.
                var colors = button.colors;
                colors.normalColor = _image.rawImage.color;
                button.colors = colors;
            }
        }

        public void OnPressed()
        {
            if (_onPressed != null)
                _onPressed(this);
        }
    }
}
