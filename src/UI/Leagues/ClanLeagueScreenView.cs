/*
 * Clan league screen view. It picks a placeholder and pager visibility from the league status. For
 * an active league it fills the cups header, then lays out the group list as a Leaders heading,
 * optional minimum-points headings, and one places group per group. The help page opens once
 * automatically for league 1, tracked in PlayerPrefs. Places groups are reused from the
 * container's children. Heading separators are kept in pool and on-scene lists across calls. Every
 * item is moved to the last sibling as it is filled, so creation order is the on-screen order.
 */
using System;
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.Clans;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Kiss.UI.Leagues 
{
    public class ClanLeagueScreenView : SpinnerLoadingScreen<ClanLeagueScreen>
    {
		[SerializeField] private ClanLeagueCupsHeader _cupsHeader;
		[SerializeField] private Transform _placesGroupsContainer;
		[SerializeField] private RectTransform _placesGroupsSeparatorPrefab;
		[SerializeField] private ClanLeaguePlacesGroup _placesGroupPrefab;
		[SerializeField] private Animator _scrollPagerGroup;

		[Header("Placeholders")]
		[SerializeField] private GameObject _waitingPlaceholder;
		[SerializeField] private GameObject _unavailablePlaceholder;
		[SerializeField] private GameObject _errorPlaceholder;

		private List<RectTransform> _groupSeparatorsPool;
		private List<RectTransform> _groupSeparatorsOnScene;

		public void OnBackPressed()
		{
			_viewModel.GoPreviousScreen();
		}

		public void OnHelpPressed()
		{
			Statistic.Send(LogKeys.clubLeagueHelpPressed, string.Empty, "fromLeague");
			ShowHelp();
		}

		/// <summary>
		/// May run twice per show: once with cached data and again after a successful reload.
		/// </summary>
		public void Initialize(ClanLeagueData leagueData, ClanLeagueConfig leagueConfig)
		{
			if (leagueData == null)
			{
				Debug.LogError("Can't init clanLeagueScreenView becouse leagueData == null");
				_viewModel.GoPreviousScreen();
				return;
			}
			var status = leagueData.status;
			// The pager animator's bool is true only for an active league.
			_scrollPagerGroup.SetBool("visible", status == ClanLeagueStatus.active);
			_unavailablePlaceholder.SetActive(status == ClanLeagueStatus.haventLeague || status == ClanLeagueStatus.haventClan);
			_waitingPlaceholder.SetActive(status == ClanLeagueStatus.waitingResults);
			if(status == ClanLeagueStatus.active)
			{
				_cupsHeader.Initialize();
				if (leagueData != null && leagueData.group != null)
				{
					InitializeGroups(leagueData.group);
				}
			}
			// The help shows automatically only in league 1. The stored flag stops it from
			// appearing again.
			if(PlayerStats.readOnly.clanLeague != null && PlayerStats.readOnly.clanLeague.leagueId == 1 && PlayerPrefs.GetInt(PlayerPrefsKeys.clubLeagueScreenShown, 0) == 0)
			{
				ShowHelp();
				PlayerPrefs.SetInt(PlayerPrefsKeys.clubLeagueScreenShown, 1);
			}
		}

		/// <summary>
		/// Clears all placeholders on show; Initialize then enables the one that matches the
		/// status.
		/// </summary>
		protected override void OnShow()
		{
			_waitingPlaceholder.SetActive(false);
			_unavailablePlaceholder.SetActive(false);
			_errorPlaceholder.SetActive(false);
		}

		/// <summary>
		/// The help address comes from the config template with {userId} replaced by the player's
		/// id.
		/// </summary>
		private void ShowHelp()
		{
			if (PlayerStats.readOnly.profile != null)
			{
				KissUI.instance.ShowWebView(GameConfig.instance.clanLeagueHelpRulesTemplate
				.Replace("{userId}", PlayerStats.readOnly.profile.userId.ToString()));
			}
		}

		private void InitializeGroups(List<ClanLeagueGroup> groups)
		{
			var leagueConfig = GameConfig.instance.clanLeagueConfig;
			if(groups == null || leagueConfig == null || leagueConfig.leagues == null || leagueConfig.leagues.Count == 0)
			{
				Debug.LogError("Can't init club league groups: NRE");
				return;
			}
			List<ClanLeaguePlacesGroup> placesGroupsPool = new List<ClanLeaguePlacesGroup>();
			// Existing places groups are hidden and gathered each call; unused ones stay hidden.
			foreach (Transform group in _placesGroupsContainer)
			{
				ClanLeaguePlacesGroup groupComponent = group.GetComponent<ClanLeaguePlacesGroup>();
				if (groupComponent != null)
				{
					placesGroupsPool.Add(groupComponent);
					groupComponent.gameObject.SetActive(false);
				}
			}
			if (_groupSeparatorsPool == null)
			{
				_groupSeparatorsPool = new List<RectTransform>();
			}
			if (_groupSeparatorsOnScene == null)
			{
				_groupSeparatorsOnScene = new List<RectTransform>();
			}
			// Separators from the last layout go back to the pool before the new layout is built.
			PoolAllGroupSeparators();


			// Created first, so the Leaders heading sits above every group.
			var leadersSeparator = GetGroupSeparator();
			InitializeSeparator(leadersSeparator, LocalizationData.instance.GetString("leaders", "Leaders"));

			ClanLeague clanLeague = null;
			if(PlayerStats.readOnly.clanLeague != null)
			{
				// If the current league isn't configured, only the Leaders heading remains and
				// every group stays hidden.
				clanLeague = leagueConfig.leagues.Find((x) => x.leagueId == PlayerStats.readOnly.clanLeague.leagueId);
			}
			if(clanLeague == null)
			{
				Debug.LogError("Can't find current league config");
				return;
			}
			int threshold = clanLeague.limit;
			foreach (ClanLeagueGroup group in groups)
			{
				if (group == null)
				{
					continue;
				}
				// Example: with a limit of 500 and a group whose first clan has 420 points, a
				// heading reading that the club must earn 500 points appears above that group.
				// Every group whose top clan falls short gets its own heading.
				if (group.clans != null && group.clans.Count > 0 && group.clans[0].clanInfo != null && group.clans[0].clanInfo.points < threshold)
				{
					var mustAchieveSeparator = GetGroupSeparator();
					InitializeSeparator(mustAchieveSeparator, LocalizationData.instance.GetString("club_must_collect", "Club must earn {amount} points").Replace("{amount}", threshold.ToString()));
				}
				// Empty groups are skipped, except subgroup 1, which still renders so its
				// no-leaders placeholder can show.
				if (group.subgroupId != 1 && (group.clans == null || group.clans.Count == 0))
				{
					continue;
				}
				ClanLeaguePlacesGroup placesGroup = null;
				if (placesGroupsPool.Count > 0)
				{
					placesGroup = placesGroupsPool[0];
					placesGroup.gameObject.SetActive(true);
					placesGroup.transform.SetAsLastSibling();
					placesGroupsPool.RemoveAt(0);
				}
				else
				{
					placesGroup = Instantiate(_placesGroupPrefab.gameObject, _placesGroupsContainer).GetComponent<ClanLeaguePlacesGroup>();
				}
				ClanLeaguePlacesGroup.CupType cup = ClanLeaguePlacesGroup.CupType.Nothing;
				// Subgroup 1 always points to the next cup while the league id is below the number
				// of configured leagues. Example: league 2 of 5 gives Next. Other groups follow
				// their first clan's change value.
				if (group.subgroupId == 1 && PlayerStats.readOnly.clanLeague.leagueId < leagueConfig.leagues.Count)
				{
					cup = ClanLeaguePlacesGroup.CupType.Next;
				}
				else if (group.clans != null && group.clans.Count > 0)
				{
					if (group.clans[0].changing > 0)
					{
						cup = ClanLeaguePlacesGroup.CupType.Next;
					}
					else if (group.clans[0].changing == 0)
					{
						cup = ClanLeaguePlacesGroup.CupType.Nothing;
					}
					else if (group.clans[0].changing < 1)
					{
						cup = ClanLeaguePlacesGroup.CupType.Previous;
					}
				}


				// True for an empty group, a missing top clan's data, or a top clan below the
				// limit. This turns off medals in the group's slots.
				bool isLessMinPoints = group == null || group.clans == null || group.clans.Count == 0 || group.clans[0].clanInfo == null || group.clans[0].clanInfo.points < threshold;
				// Prizes are indexed by subgroup: subgroup 1 uses prizes[0]. Example: subgroup 3
				// with only 2 prize entries gets null.
				Prizes prizes = clanLeague != null && clanLeague.prizes != null && clanLeague.prizes.Count >= group.subgroupId ? clanLeague.prizes[group.subgroupId - 1] : null;
				placesGroup.Initialize(group, isLessMinPoints, prizes, cup);
			}
		}

		/// <summary>
		/// Reuses the oldest pooled separator, or instantiates one, and records it as on scene for
		/// the next PoolAllGroupSeparators call.
		/// </summary>
		private RectTransform GetGroupSeparator()
		{
			RectTransform separatorRect;
			if (_groupSeparatorsPool.Count == 0)
			{
				separatorRect = Instantiate(_placesGroupsSeparatorPrefab.gameObject, _placesGroupsContainer).GetComponent<RectTransform>();
			}
			else
			{
				separatorRect = _groupSeparatorsPool[0];
				_groupSeparatorsPool.RemoveAt(0);
			}
			_groupSeparatorsOnScene.Add(separatorRect);
			return separatorRect;
		}

		private void PoolAllGroupSeparators()
		{
			while (_groupSeparatorsOnScene.Count > 0)
			{
				_groupSeparatorsOnScene[0].gameObject.SetActive(false);
				_groupSeparatorsPool.Add(_groupSeparatorsOnScene[0]);
				_groupSeparatorsOnScene.RemoveAt(0);
			}
		}

		/// <summary>
		/// Activation and moving to the end happen here, so callers must fill separators in display
		/// order.
		/// </summary>
		private void InitializeSeparator(RectTransform separatorRect, string txt)
		{
			separatorRect.gameObject.SetActive(true);
			separatorRect.SetAsLastSibling();
			Text separatorText = separatorRect.GetComponentInChildren<Text>();
			if (separatorText != null)
			{
				separatorText.text = txt;
			}
			else
			{
				Debug.LogError("ClubLeaguesScreenView: can't set separator's text - cant find component!", separatorRect.gameObject);
			}
		}
    }
}
