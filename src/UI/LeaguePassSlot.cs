/*
 * Shows two league cups side by side: the player's current league and the league with the given
 * id. Each gets a remotely loaded cup image and its configured name.
 */
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class LeaguePassSlot : MonoBehaviour
    {
        [SerializeField]
        private RemoteRawImage _currentLeagueIcon;

        [SerializeField]
        private Text _currentLeagueName;

        [SerializeField]
        private RemoteRawImage _leagueIcon;

        [SerializeField]
        private Text _leagueName;

        /// <summary>
        /// The current league comes from PlayerStats, not from the argument. Only the second icon
        /// and name use leagueId.
        /// </summary>
        public void Initialze(uint leagueId)
        {
            _currentLeagueIcon.Load(GameConfig.instance.GetLeagueCupImageUrl(PlayerStats.readOnly.league.leagueId));

            var config = GameConfig.instance.leaguesConfig.Find(x => x.leagueId == PlayerStats.readOnly.league.leagueId);
            // Spaces in the league name become line breaks, so "Gold League" shows on two lines. A
            // league missing from config gets an empty name.
            _currentLeagueName.text = config != null ? config.name.Replace(" ", "\n") : string.Empty;

            _leagueIcon.Load(GameConfig.instance.GetLeagueCupImageUrl(leagueId));
            var c = GameConfig.instance.leaguesConfig.Find(x => x.leagueId == leagueId);
            _leagueName.text = c != null ? c.name.Replace(" ", "\n") : string.Empty;
        }
    }
}
