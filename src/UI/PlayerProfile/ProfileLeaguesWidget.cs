/*
 * Fills a profile's league section from ProfileLeaguesWidgetData, using GameConfig for league
 * names and cup images. The current league block is hidden when the config has no entry for
 * currentLeagueId. The cups widget is hidden when there are no cups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Player;
using UnityEngine;

namespace Kiss.UI.PlayerProfile
{
	public class ProfileLeaguesWidgetData
	{
		public List<LeagueCupReadOnly> cups;
		public ulong leaguePoints;
		public uint currentLeagueId;
		/// <summary>
		/// Offset in seconds from GameConfig.referenceTime at which the current league ends.
		/// </summary>
		public ulong expireTime;
	}

	public class ProfileLeaguesWidget : MonoBehaviour
	{
		[SerializeField]
		private GameObject _leagueInfoBlock;

		[SerializeField]
		private LeaguesInfoView _leagueInfoView;

		[SerializeField]
		private LeagueCupsWidget _cupsWidget;

		public void SetData(ProfileLeaguesWidgetData data, bool isMyProfile)
		{
			GameConfig config = GameConfig.instance;
			LeagueConfig league = config.GetLeagueConfig(data.currentLeagueId);
			// Unknown league ids hide the whole info block instead of showing partial data.
			_leagueInfoBlock.SetActive(league != null);
			if (league != null)
			{
				_leagueInfoView.SetData(new LeaguesInfoViewData
				{
					title = league.name,
					nameGenitiveCase = league.nameGenitiveCase,
					endTime = config.referenceTime + TimeSpan.FromSeconds(data.expireTime),
					count = data.leaguePoints,
					cupImageUrl = config.GetLeagueCupImageUrl(league.leagueId),
					style = LeaguesInfoViewStyle.Single
				}, isMyProfile);
			}

			// A null cup list is treated as empty; SetData is still called with the empty list
			// while the widget is hidden.
			List<LeagueCupReadOnly> cups = data.cups ?? new List<LeagueCupReadOnly>();
			_cupsWidget.gameObject.SetActive(cups.Count > 0);
			_cupsWidget.SetData(cups.Select(cup =>
			{
				LeagueConfig cupLeague = config.GetLeagueConfig(cup.leagueId);
				return new LeagueCupViewData
				{
					leagueName = cupLeague != null ? cupLeague.nameShort : string.Empty,
					cupImageUrl = config.GetLeagueCupImageUrl(cup.leagueId),
					count = cup.count
				};
			}).ToList(), isMyProfile);
		}
	}
}
