/*
 * Shows one promotional effect together with its league: loads the effect and league cup images
 * from URLs, sets the league name, a localized header for the effect type and a rarity background.
 * SetData must run first, since Preview and the icon loaders read the stored item and league.
 * Preview opens the effect preview dialog with no inventory entry and no equipped effect, and
 * HowToGet opens the how-to-get dialog.
 */
#region using

using Kiss.Config;
using Kiss.Effects;
using Kiss.Leagues;
using Kiss.UI.Common;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Kiss.UI.Inventory
{
    public class PromoEffectView : MonoBehaviour
    {
        #region Fields

        private EffectItem _item;
        private LeagueConfig _league;

        [SerializeField] private RemoteRawImage _effectIconImage;
        [SerializeField] private RemoteRawImage _leagueIconImage;
        [SerializeField] private Text _leagueText;
        [SerializeField] private Text _effectTypeHeaderText;
        [SerializeField] private ImageEx _rarityBg;

        #endregion

        #region public API

        public void SetData(EffectItem item, LeagueConfig league)
        {
            _item = item;
            _league = league;

            ShowEffectIcon();
            ShowLeagueIcon();
            _leagueText.text = league.name;

            // The key is built from the lowercased type name, so RoomEnter gives
            // unity_inventory_effects_category_roomenter; the English name from GetTypeString is
            // the fallback.
            var key = $"unity_inventory_effects_category_{item.type.ToString().ToLower()}";
            _effectTypeHeaderText.text = LocalizationData.instance.GetString(key, GetTypeString(item.type));
            InitializeRarity(item);
        }

        #endregion

        #region Private API

        public void Preview()
        {
            var data = new PreviewEffectDialog.ShowParameters()
            {
                effectItem = _item.readOnly,
                inventoryEffectItem = null,
                equippedEffect = null
            };

            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<PreviewEffectDialog>(data);
        }

        public void HowToGet()
        {
            SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetEffectsDialog();
        }

        public void ShowEffectIcon()
        {
            // The icon is loaded only when the effects config exists; otherwise the image keeps
            // whatever it showed before.
            if (SingletonMonoBehaviour<GameConfig>.instance.effects != null)
            {
                var effectIconUrl = SingletonMonoBehaviour<GameConfig>.instance.effects.GetEffectImgUrl(_item);
                _effectIconImage.Load(effectIconUrl, 0.3f, null, null);
            }
        }

        private void ShowLeagueIcon()
        {
            var leagueIconUrl = SingletonMonoBehaviour<GameConfig>.instance.GetLeagueCupImageUrl(_league.leagueId);
            _leagueIconImage.Load(leagueIconUrl, 0.3f, null, null);
        }

        /// <summary>
        /// Any type other than RoomEnter and RoomExit falls through to Move to Center.
        /// </summary>
        private string GetTypeString(EffectType type)
        {
            switch (type)
            {
                case EffectType.RoomEnter: return "Room Enter";
                case EffectType.RoomExit: return "Room Exit";
                default: return "Move to Center";
            }
        }

        private void InitializeRarity(EffectItem effectItem)
        {
            // The lookup uses a fresh EffectItem holding only the id and type of the given item;
            // with no effects config the rarity is 0.
            uint rarity =
                (SingletonMonoBehaviour<GameConfig>.instance.effects != null)
                    ? SingletonMonoBehaviour<GameConfig>.instance.effects.GetEffectRarity(new EffectItem()
                    {
                        effectId = effectItem.effectId,
                        type = effectItem.type
                    })
                    : 0;

            // A rarity of 0 hides the background object.
            _rarityBg.gameObject.SetActive(rarity != 0);
            _rarityBg.sprite = FrameRarityData.instance.rarityData.Find(x => x.id == rarity).frame;
        }

        #endregion
    }
}
