/*
 * Shows one effect reward. Initialize stores the effect, loads its image when the effects config
 * and icon exist, and shows a rarity frame only for a known, nonzero rarity. imageRect caches the
 * icon's RectTransform on first read and stays null without an icon. Pressing opens
 * PreviewEffectDialog for the effect with no equipped or inventory item, so Initialize must run
 * before OnPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Effects;
using Mellemex.Utils;
using Kiss.Config;
using Kiss.UI.Dialogs;
using Kiss.UI.Common;

namespace Kiss.UI
{
    public class LeagueRewardEffect : MonoBehaviour
    {

        [SerializeField] RemoteRawImage    _icon;
        [SerializeField] ImageEx           _rarityBorder;
        RectTransform                      _imageRect;
        public EffectItem                   effect { get; private set; }
        public RectTransform        imageRect {  get {
                if (_imageRect == null && _icon != null)
                {
                    _imageRect = _icon.GetComponent<RectTransform>();
                }
                return _imageRect;
            } }

        public void Initialize(EffectItem effect)
        {
            this.effect = effect;

            if (GameConfig.instance.effects != null && _icon != null)
            {
                _icon.Load(GameConfig.instance.effects.GetEffectImgUrl(effect));
            }
            // Looked up even for rarity 0; in that case the sprite is still set but the border
            // stays hidden.
            var rarityInfo = FrameRarityData.instance.rarityData.Find(x => x.id == effect.rarity);
            if (_rarityBorder != null)
            {
                _rarityBorder.gameObject.SetActive(rarityInfo != null && effect.rarity != 0);
                if (rarityInfo != null)
                    _rarityBorder.sprite = rarityInfo.frame;
            }
        }

        public void OnPressed()
        {
            PreviewEffectDialog.ShowParameters showParameters = new PreviewEffectDialog.ShowParameters()
            {
                effectItem = effect.readOnly,
                equippedEffect = null,
                inventoryEffectItem = null,
            };
            UIManager.instance.ShowDialog<PreviewEffectDialog>(showParameters);
        }
    }
}
