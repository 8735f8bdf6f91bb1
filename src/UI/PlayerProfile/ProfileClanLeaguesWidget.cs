/*
 * Fills the clan part of a player profile: the clan emblem or placeholder and the clan name, then
 * one of three blocks under it, or hides the league area entirely. SetData first resets every
 * container, so each call starts from the same state. InitializeClanBlock stores the clan id that
 * ShowClan later uses for navigation. The clan league view is filled only when the player is in a
 * clan with a non-zero league id. Navigation goes through LoadingScreen, which is handed a task
 * that opens the clan or clan search screen via UIManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.Clans;
using Kiss.UI.Clans;
using Kiss.Stats;
using Kiss.Leagues;
using Kiss.Player;
using Kiss.Config;
using Kiss.Utils;

namespace Kiss.UI.PlayerProfile
{
    public class ProfileClanLeaguesWidget : MonoBehaviour
    {
        [Header("Containers")]
        [SerializeField] private GameObject _leagueInfoBlock;
        [SerializeField] private GameObject _leagueInfoShadow;
        [SerializeField] private GameObject _leagueInfoViewBlock;               //=== isInClan && player in clan league
        [SerializeField] private GameObject _searchClanBlock;                   //=== profile.isInClan == false && my profile
        [SerializeField] private GameObject _playerHaventClanBlock;             //=== profile.isInClan == false && other char profile

        [Header("Components")]
        [SerializeField] private ClanLeaguesInfoView _leagueInfoView;           //=== isInClan && player in clan league

        //Clan view

        [SerializeField] private RemoteRawImage _clanIcon;                      //=== isInClan
        [SerializeField] private ImageEx _clanIconPlaceholder;                  //=== !isInClan
        [SerializeField] private Text _clanTitle;
        [SerializeField] private Button _goToClanButton;

        /// <summary>
        /// Set by InitializeClanBlock on every SetData and read by ShowClan.
        /// </summary>
        private uint _clanId;

        public void SetData(Kiss.Player.ProfileReadOnly profile)
        {
            ResetContainersActivity();
            InitializeClanBlock(profile);
            if (profile.isInClan && profile.clanLeagueId > 0)
            {
                InitializeLeagueData(profile);
            }
            else if (PlayerStats.readOnly.profile != null && profile.userId == PlayerStats.readOnly.profile.userId && !profile.isInClan)
            {
                _searchClanBlock.SetActive(true);
            }
            else if (PlayerStats.readOnly.profile != null && profile.userId != PlayerStats.readOnly.profile.userId && !profile.isInClan)
            {
                _playerHaventClanBlock.SetActive(true);

            }
            else
            {
                // Reached when the player is in a clan with league id 0, or when there are no
                // local stats to compare with; the whole league area is hidden.
                _leagueInfoBlock.SetActive(false);
                _leagueInfoShadow.SetActive(false);
            }
        }

        public void ShowClan()
        {
            // The own clan opens ClanScreen with a null parameter; any other clan passes its id
            // cast to int.
            if (PlayerStats.readOnly.profile != null && _clanId == PlayerStats.readOnly.profile.clanId)
            {
                SingletonMonoBehaviour<LoadingScreen>.instance.Show(
                    new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ClanScreen>, null), true);
            }
            else
            {
                SingletonMonoBehaviour<LoadingScreen>.instance.Show(
                    new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ClanScreen>, (int)_clanId), true);
            }
        }

        public void ShowSearchClan()
        {
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(
                new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ClanSearchScreen>), true);
        }

        private void ResetContainersActivity()
        {
            _leagueInfoViewBlock.SetActive(false);
            _searchClanBlock.SetActive(false);
            _playerHaventClanBlock.SetActive(false);
            // The league block and shadow start visible; only the last branch of SetData hides
            // them.
            _leagueInfoBlock.SetActive(true);
            _leagueInfoShadow.SetActive(true);
        }

        private void InitializeClanBlock(Kiss.Player.ProfileReadOnly profile)
        {
            _clanId = (uint)profile.clanId;
            // Disables only the Button component, so clicks do nothing when the player has no
            // clan.
            _goToClanButton.enabled = profile.isInClan;
            if (profile.isInClan)
            {
                _clanIcon.gameObject.SetActive(true);
                _clanIconPlaceholder.gameObject.SetActive(false);
                // Without the clans config, the emblem is left unloaded.
                if(GameConfig.instance.clans != null)
                {
                    _clanIcon.Load(GameConfig.instance.clans.GetClanEmblemUrl(profile.clanIconId));
                }
                _clanTitle.text = profile.clanName;
            }
            else
            {
                _clanIcon.gameObject.SetActive(false);
                _clanIconPlaceholder.gameObject.SetActive(true);
                _clanTitle.text = LocalizationData.instance.GetString("clans", "Clans");
            }
        }

        private void InitializeLeagueData(Kiss.Player.ProfileReadOnly profile)
        {
            // Returning early leaves _leagueInfoViewBlock hidden, while the league block left
            // active by ResetContainersActivity stays visible.
            if(GameConfig.instance.clanLeagueConfig == null || GameConfig.instance.clanLeagueConfig.leagues == null)
            {
                return;
            }
            // If no config league has this id, the name shown falls back to an empty string.
            ClanLeague league = GameConfig.instance.clanLeagueConfig.leagues.Find(x => x.leagueId == profile.clanLeagueId);
            var cupImageUrl = GameConfig.instance.GetClanLeagueCupImageUrl(profile.clanLeagueId);
            // The end time is the config's reference time plus leagueExpire seconds, e.g. 3600
            // gives one hour after the reference.
            var endTime = GameConfig.instance.referenceTime + TimeSpan.FromSeconds(profile.leagueExpire);
            ClanLeaguesInfoViewData data = new ClanLeaguesInfoViewData()
            {
                cupImageUrl = cupImageUrl,
                endTime = endTime,
                nameGenitiveCase = league != null ? league.name : string.Empty,
                count = profile.clanPointsTotal,
                style = LeaguesInfoViewStyle.Single
            };
            _leagueInfoView.SetData(data);
            _leagueInfoViewBlock.SetActive(true);
        }
    }
}
