/*
 * Fills one prize preview row: the player icon with an optional frame and hat, the name with an
 * optional icon, and a background sprite chosen by rarity id.
 */
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.UI.Common;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Albums
{
    public class AlbumPrizeItemView : MonoBehaviour
    {
        [SerializeField] private PlayerIcon _icon;
        [SerializeField] private NameFader _nameField;
        [SerializeField] private ImageEx _rarityBg;

        public void Initialize(UserPhoto photo, Gender gender, string name, ExpiredGood frame = null,
            ExpiredGood hat = null, ExpiredGood icon = null, uint rarity = 0)
        {
            _icon.Initialize(photo, gender, frame, hat);
            _nameField.SetNameWithFader(name, icon, IconSize.Small);
            InitializeRarity(rarity);
        }

        private void InitializeRarity(uint rarity)
        {
            // Rarity 0 means no rarity, so the background is hidden and the lookup is skipped. An
            // id missing from the rarity data leaves the background visible with its previous
            // sprite.
            _rarityBg.gameObject.SetActive(rarity != 0);
            if (rarity == 0)
            {
                return;
            }
            var rarityInfo = FrameRarityData.instance.rarityData.Find(x => x.id == rarity);
            if (rarityInfo != null)
            {
                _rarityBg.sprite = rarityInfo.frame;
            }
        }
    }
}
