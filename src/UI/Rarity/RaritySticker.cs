/*
 * Styles a rarity badge using two lookups by rarity id: FrameRarityData supplies the flag sprite
 * and the text color, and GameConfig supplies the displayed name.
 */
using UnityEngine;
using UnityEngine.UI;

using Kiss.Config;

using Kiss.UI.Common;

namespace Kiss.UI.Rarity
{
    public class RaritySticker : MonoBehaviour
    {
        [SerializeField] private ImageEx _rarityBg;
        [SerializeField] private Text _rarityText;


        public void Initialize(uint rarity)
        {
            // When no entry matches, the background becomes fully transparent and the sprite and
            // text color keep their previous values.
            FrameRarityData.RarityInfo info = FrameRarityData.instance.rarityData.Find(x => x.id == rarity);

            _rarityBg.color = info != null ? Color.white : Color.clear;

            if (info != null)
            {
                _rarityBg.sprite = info.flag;
                _rarityText.color = info.textColor;
            }

            // The text is hidden when the config list is null or has no entry for this id.
            // Otherwise it shows the name in upper case.
            RarityConfig config = GameConfig.instance.rarity != null ? GameConfig.instance.rarity.Find(x => x.id == rarity) : null;
            _rarityText.gameObject.SetActive(config != null);

            if (config != null)
            {
                _rarityText.text = config.name.ToUpper();
            }
        }
    } 
}
