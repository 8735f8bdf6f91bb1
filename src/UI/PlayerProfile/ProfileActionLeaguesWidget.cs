/*
 * Shows a player's role-playing league status in the profile. What it shows depends on whether the
 * profile is the local player's and whether the player is still preparing without a role. Without
 * a role it shows per-action progress counters. Otherwise it shows league points, role and points
 * icons from ActionLeagueController, and the name of the league matched from the given list. It
 * then fills per-role cup counts from GameConfig, and UpdateTimer and
 * UpdateActionLeagueContestPoints let callers refresh the timer and points text after SetData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.ActionLeague;
using Kiss.Stats;
using Kiss.Config;
using Kiss.Utils;

namespace Kiss.UI.PlayerProfile
{
    public class ProfileActionLeaguesWidget : ValidateMonoBehaviour
    {
        [Header("Components")]
        [SerializeField]
        private Text _participatingText;
        [SerializeField]
        private Text _timerText;
        [SerializeField]
        private ImageEx _currentLeagueIcon;
        [SerializeField]
        private ImageEx _leaguePointsIcon;
        [SerializeField]
        private Text _haveText;
        [SerializeField]
        private Text _winsText;
        [SerializeField]
        private Text _pointsCountText;
        /// <summary>
        /// Paired by index with _actionsText; slot i shows the action whose config id is i + 1.
        /// </summary>
        [SerializeField]
        private Text[] _actionCountsText;
        /// <summary>
        /// Paired by index with _roleCountsText, whose length bounds the role loop, so this array
        /// must be at least as long.
        /// </summary>
        [SerializeField]
        private Text[] _rolesText;
        [SerializeField]
        private Text[] _actionsText;
        [SerializeField]
        private Text[] _roleCountsText;

        [SerializeField]
        private GameObject _descriptionText;
        [SerializeField]
        private GameObject _leagueInfoContainer;
        [SerializeField]
        private GameObject _actionsContainer;

        public void SetData(Kiss.Player.ProfileReadOnly playerProfile, List<Config.Leagues> leagues)
        {
            // The own profile is detected by comparing user ids with the local player's stats.
            if (playerProfile.userId == PlayerStats.readOnly.profile.userId)
            {
                if(playerProfile.actionState.actionLeagueState == ActionLeagueStates.PrepareWithoutRole)
                {
                    _leagueInfoContainer.SetActive(false);
                    _actionsContainer.SetActive(true);
                    _descriptionText.SetActive(true);
                    _participatingText.text = LocalizationData.instance.GetString("unity_profile_actions_participate_me_not", "You do not participate in role-playing competitions");
                    SetupCurrentActions(playerProfile);
                }
                else
                {
                    _descriptionText.SetActive(false);
                    _leagueInfoContainer.SetActive(true);
                    _actionsContainer.SetActive(false);
                    // Own points are shown in full, while another player's are shortened with
                    // ToStringRoundShort.
                    _pointsCountText.text = playerProfile.actionState.pointsOfActionLeague.ToString();
                    _currentLeagueIcon.sprite = SingletonMonoBehaviour<ActionLeagueController>.instance.GetRoleIcon(playerProfile.actionState);
                    _leaguePointsIcon.sprite = SingletonMonoBehaviour<ActionLeagueController>.instance.GetPointsIcon(playerProfile.actionState);
                    _haveText.text = LocalizationData.instance.GetString("you_have", "You have") + " ";
                    // With no league list the method returns here, before the wins text and role
                    // counts are written, so those keep whatever text they had.
                    if(leagues == null)
                    {
                        return;   
                    }
                    // The event name with every "_prepare" removed must equal a league code; with
                    // no match the title gets an empty league name.
                    Config.Leagues league = leagues.Find((x) => x.code == playerProfile.actionState.actionEventName.Replace("_prepare", string.Empty));
                    _participatingText.text = LocalizationData.instance.GetString("unity_profile_actions_participate_me_yes", "You are participating in the \"{leaguetitle}\"").Replace("{leaguetitle}", league != null ? league.namePrepositional : string.Empty);
                }
                _winsText.text = LocalizationData.instance.GetString("unity_profile_actions_wins_me", "Your wins");
            }
            else
            {
                if (playerProfile.actionState.actionLeagueState == ActionLeagueStates.PrepareWithoutRole)
                {
                    _leagueInfoContainer.SetActive(false);
                    _actionsContainer.SetActive(true);
                    _descriptionText.SetActive(false);
                    _participatingText.text = LocalizationData.instance.GetString("unity_profile_actions_participate_other_not", "Player does not participate in role-playing competitions");
                    SetupCurrentActions(playerProfile);
                }
                else
                {
                    _descriptionText.SetActive(false);
                    _leagueInfoContainer.SetActive(true);
                    _actionsContainer.SetActive(false);
                    _pointsCountText.text = playerProfile.actionState.pointsOfActionLeague.ToStringRoundShort();
                    _currentLeagueIcon.sprite = SingletonMonoBehaviour<ActionLeagueController>.instance.GetRoleIcon(playerProfile.actionState);
                    _leaguePointsIcon.sprite = SingletonMonoBehaviour<ActionLeagueController>.instance.GetPointsIcon(playerProfile.actionState);
                    _haveText.text = LocalizationData.instance.GetString("player_have", "Player have") + " ";
                    if(leagues == null)
                    {
                        return;
                    }
                    Config.Leagues league = leagues.Find((x) => x.code == playerProfile.actionState.actionEventName.Replace("_prepare", string.Empty));
                    _participatingText.text = LocalizationData.instance.GetString("unity_profile_actions_participate_other_yes", "The player participates in the \"{leaguetitle}\"").Replace("{leaguetitle}", league != null ? league.namePrepositional : string.Empty);
                }
                _winsText.text = LocalizationData.instance.GetString("unity_profile_actions_wins_player", "Player's wins");
            }
            // Slot i shows the role with config id i + 1, e.g. slot 0 looks for id 1. That role's
            // position in roles then indexes contestAction.leagues, so the two lists are read as
            // parallel.
            int roleCountsElementsCount = _roleCountsText.Length;
            for (int i = 0; i < roleCountsElementsCount; i++)
            {
                int roleConfigIndex = GameConfig.instance.contestAction.roles != null ? GameConfig.instance.contestAction.roles.FindIndex(x => x.id == i + 1) : -1;
                if(GameConfig.instance.contestAction.roles == null || roleConfigIndex < 0)
                {
                    _rolesText[i].text = string.Empty;
                }
                else
                {
                    Role currentRole = GameConfig.instance.contestAction.roles[roleConfigIndex];
                    _rolesText[i].text = currentRole.name;
                }
                ActionLeagueCups userCup = null;
                // Without a matching role entry or a leagues list, userCup stays null and the
                // count shows "0".
                if(GameConfig.instance.contestAction.leagues != null && roleConfigIndex >= 0)
                {
                    Config.Leagues league = GameConfig.instance.contestAction.leagues[roleConfigIndex];
                    // The player's cup for this role is the entry whose eventname equals that
                    // league's code.
                    userCup = playerProfile.actionState.actionLeagueCups != null ? playerProfile.actionState.actionLeagueCups.Find(x => x.eventname == league.code) : null;
                }
                _roleCountsText[i].text = userCup == null ? "0" : userCup.value.ToString();
            }
        }

        /// <summary>
        /// Only writes the text; callers decide when to tick, and TimeSpanExtentions.FormatTimeLeft
        /// does the formatting.
        /// </summary>
        public void UpdateTimer(TimeSpan time)
        {
            _timerText.text = Kiss.Utils.TimeSpanExtentions.FormatTimeLeft(time);
        }

        /// <summary>
        /// Writes the unshortened value, like the own-profile branch of SetData.
        /// </summary>
        public void UpdateActionLeagueContestPoints(ulong contestPoints)
        {
            _pointsCountText.text = contestPoints.ToString();
        }

        private void SetupCurrentActions(Kiss.Player.ProfileReadOnly playerProfile)
        {
            // Without configured actions the counters and action names keep whatever text they
            // had.
            if (GameConfig.instance.contestAction.actions == null)
            {
                return;
            }
            int rolesCount = _actionCountsText.Length;
            for (int i = 0; i < rolesCount; i++)
            {
                // Slot i shows the action whose config id is i + 1.
                Config.Actions actionSetting = GameConfig.instance.contestAction.actions.Find(x => x.id == i + 1);
                _actionsText[i].text = actionSetting.name;
                RoleAchievingCounters userCurrentAction = playerProfile.actionState.currentActionCounters != null ? playerProfile.actionState.currentActionCounters.Find(x => x.id == actionSetting.id) : null;
                // Shows progress against the configured limit, e.g. 3 done of 10 gives "3/10", and
                // no counter for the action gives "0/10".
                _actionCountsText[i].text = userCurrentAction != null ? userCurrentAction.count + "/" + actionSetting.limit : "0/" + actionSetting.limit;
            }
        }
    }
}
