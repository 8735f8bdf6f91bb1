/*
 * Shows one purchasable magic box pack with its icon, store price and optional name label. It
 * reports presses through onPackPressed by passing the pack's sku.
 */
using System;
using Kiss.Config;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs.MagicBoxes
{
    public class MagicBoxPack : ValidateMonoBehaviour
    {
        [SerializeField]
        private ImageEx _icon;

        /// <summary>
        /// The cost text is optional and is set only when assigned.
        /// </summary>
        [SerializeField, DontValidate]
        private Text _costText;

        [SerializeField]
        private Text _name;

        private MagicBoxPackData _data;

        public Action<string> onPackPressed;

        public void SetData(MagicBoxPackData data, Sprite icon)
        {
            _data = data;
            _icon.sprite = icon;
            // The icon sits 10 units up when no name is shown. The named overload moves it to 10
            // units down when a name label exists.
            _icon.rectTransform.anchoredPosition = new Vector2(0, 10);

            if (_costText != null)
                _costText.text = data.storeMetadata.localizedPriceString;

            // The single-argument SetData hides the name. The overload below shows it again with
            // the given text and colour.
            if (_name != null)
                _name.gameObject.SetActive(false);
        }

        public void OnChestPressed()
        {
            // Nothing happens when no handler is subscribed.
            if (onPackPressed != null)
                onPackPressed(_data.pack.sku);
        }

        public int GetPackId()
        {
            return _data.pack.id;
        }

        public void SetData(MagicBoxPackData data, Sprite icon, Color nameColor, string name)
        {
            SetData(data, icon);

            if (_name != null)
            {
                _name.gameObject.SetActive(true);
                _name.text = name;
                _name.color = nameColor;
                _icon.rectTransform.anchoredPosition = new Vector2(0, -10);
            }
        }
    }
}
