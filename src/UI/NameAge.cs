/*
 * Fills a name label, an optional age label and two icon images. The icons come from the inventory
 * config, and the right icon can be mirrored. SetAge appends ", " to the name text that is already
 * there, so it is meant to follow SetName. SetIcon loads the large icon into both images and flips
 * the right one horizontally when the inventory entry is marked inverse.
 */
namespace Kiss.UI
{
    using System;

    using Kiss.Artifacts;
    using Kiss.Basic;
    using Kiss.Config;
    using Kiss.Utils;

    using Mellemex.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Show name, age and icon
    /// </summary>
    public class NameAge : MonoBehaviour
    {
        [SerializeField]
        private Text _nameText;
        
        [SerializeField]
        private Text _ageText;

        [SerializeField]
        private RemoteRawImage _leftImage;

        [SerializeField]
        private RemoteRawImage _rightImage;

        public void SetName(string name)
        {
            this._nameText.text = name;
        }

        public void SetAge(int age, bool isMe = false, bool isHide = false)
        {
            // For one's own profile the age shows unless it is hidden. For others it shows only
            // when positive, so age 0 with isMe true and isHide false still displays.
            if (isMe ? !isHide : age > 0)
            {
                // The "{amount}" placeholder in the localized text is replaced with the number.
                this._ageText.text = LocalizationData.instance.GetString("num_ages", "{amount} year", age).Replace("{amount}", age.ToString());

                // The separator is appended on every call, so calling twice without SetName leaves
                // ", , ".
                this._nameText.text += ", ";
            }
            else 
            {
                this._ageText.text = string.Empty;
            }
        }

        public void SetIcon(ExpiredGood iconGood)
        {
            // Both icons are cleared and hidden when there is no good or no inventory config.
            if (iconGood == null || SingletonMonoBehaviour<GameConfig>.instance.inventory == null) 
            {
                this._leftImage.Reset();
                this._rightImage.Reset();
                this._leftImage.gameObject.SetActive(false);
                this._rightImage.gameObject.SetActive(false);
                return;
            }

            if (SingletonMonoBehaviour<GameConfig>.instance.inventory != null)
            {
                string iconUrl = SingletonMonoBehaviour<GameConfig>.instance.inventory.GetIconUrl(iconGood.id, IconSize.Large);

                this._leftImage.Load(iconUrl, 0.3f);
                this._rightImage.Load(iconUrl, 0.3f);
            }

            this._leftImage.gameObject.SetActive(true);
            this._rightImage.gameObject.SetActive(true);

            if (SingletonMonoBehaviour<GameConfig>.instance.inventory != null && SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup != null) 
            {
                InventoryItem needItem = SingletonMonoBehaviour<GameConfig>.instance.inventory.iconsGroup.FindItem(iconGood.id);

                if (needItem == null)
                {
                    // A new InventoryItem is used when the id is not found, so the right image's
                    // scale is still reassigned from its isInverse.
                    needItem = new InventoryItem();
                }

                // A negative x scale mirrors the right icon horizontally.
                Vector3 itemReflaction = needItem.isInverse ? new Vector3(-1f, 1f, 1f) : Vector3.one;

                this._rightImage.rectTransform.localScale = itemReflaction;
            }
        }
    }
}
