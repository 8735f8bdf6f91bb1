/*
 * Fills one row of the clan search list from a ClanSearchElementData and reports presses back
 * through the scroll element's onClicked callback. SetupData keeps the data for the click and then
 * draws the crest, member count, privacy icon, name, points and the highlight for the player's own
 * clan.
 */
using Kiss.Config;
using Kiss.Stats;
using UnityEngine;
using Mellemex.Utils;

namespace Kiss.UI.Clans
{
    public class ClanSearchElementWidget : IScrollElementWidget
    {
        [SerializeField]
        private RemoteRawImage _crest;
        [SerializeField]
        private GameObject _privateIcon;
        [SerializeField]
        private TextWithImages _clanTitle;
        [SerializeField]
        private TextWithImages _playersCount;
        [SerializeField]
        private TextWithImages _clanPoints;
        [SerializeField]
        private GameObject _selection;

        private ClanSearchElementData _data;

        public override void SetupData(IScrollElementData data)
        {
            var clan = data as ClanSearchElementData;
            _data = clan;
            // Still called if the cast fails; UpdateClanSearchInfo then returns without drawing,
            // and a later press passes null.
            UpdateClanSearchInfo(data);
        }

        public void OnClanButtonPressed()
        {
            if (onClicked != null)
                onClicked(_data);
        }

        private void UpdateClanSearchInfo(IScrollElementData data)
        {
            var clanData = data as ClanSearchElementData;
            if (clanData == null) return;

            // The crest URL comes from the clans config, so without that config the crest is left
            // as it was.
            if (GameConfig.instance.clans != null)
            {
                _crest.Load(GameConfig.instance.clans.GetClanEmblemUrl(clanData.clanInfo.icon));
            }

            // Without a clans config the capacity falls back to 20, so 7 members show "7/20".
            _playersCount.textWithImages = string.Format("{0}/{1}", clanData.clanInfo.usersCount, GameConfig.instance.clans != null ? GameConfig.instance.clans.maxCapacity : 20);
            // Highlights the row only when a profile exists and its clan id matches this clan.
            _selection.SetActive(PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.clanId == clanData.clanInfo.id);
            _privateIcon.SetActive(clanData.clanInfo.isClosed);
            _clanTitle.textWithImages = clanData.clanInfo.name;
            // Points are rounded to a whole number for display, e.g. 12.6 shows "13".
            _clanPoints.textWithImages = Mathf.RoundToInt(clanData.clanInfo.points).ToString();
        }
    }
}
