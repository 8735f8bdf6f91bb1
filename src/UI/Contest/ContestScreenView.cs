/*
 * Draws the contest screen from data pushed in by ContestScreen.SetData: the header, one
 * ContestSubgroupWidget per subgroup, and a footer slot for the signed-in player. Widgets already
 * under the container are reused in order before new ones are instantiated, and leftovers stay
 * hidden. Widgets report super-reward presses back here, which opens the shared prize details
 * panel anchored at the pressed button. The back and rules buttons forward to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Leagues;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Contest {
	public class ContestScreenView : SpinnerLoadingScreen<ContestScreen> {

		[SerializeField] private ContestHeader _header;
		[SerializeField] private RectTransform _subgroupsContainer;
		[SerializeField] private RectTransform _subgroupsSeparator;
		[SerializeField] private ContestSubgroupWidget _subgroupWidgetPrefab;
		[SerializeField] private RatingPlayerSlot _footerPlayerSlot;
		[SerializeField] private PrizeDetailsPanel _prizeDetailsPanel;

		private Kiss.Stats.Contest _contest;
		private List<ContestSubgroupReadOnly> _subgroups;


		public void SetData(Kiss.Stats.Contest contest, List<ContestSubgroupReadOnly> subgroups) {

			_contest = contest;
			_subgroups = subgroups;

			SetupContest();
			SetupGroups();
			SetupFooter();

		}


		private void SetupContest() {

			_header.SetData(_contest);

		}


		private void SetupFooter() {

			_footerPlayerSlot.gameObject.SetActive(PlayerStats.readOnly.profile != null);
			if (PlayerStats.readOnly.profile == null) {
				return;
			}

			// The inner Find gives null for subgroups that lack the player, and the outer Find
			// keeps the first match, so a player appearing twice uses the earliest subgroup.
			var user = _subgroups.Select(subgroup => subgroup.users.Find(user2 => user2.user.userId == PlayerStats.readOnly.profile.userId)).ToList().Find(user2 => user2 != null);
			_footerPlayerSlot.Initialize(new ShortProfile(user.user), (int)user.place, (int)user.user.contestPoints, false, false);

		}


		private void SetupGroups() {

			// Every existing widget is hidden and pooled first, so only widgets handed out below
			// end up visible.
			var spareGroups = new List<ContestSubgroupWidget>();
			
			foreach(Transform child in _subgroupsContainer) {
				var subgroup = child.GetComponent<ContestSubgroupWidget>();
				if (subgroup) {
					spareGroups.Add(subgroup);
					subgroup.gameObject.SetActive(false);
				}
			}
			
			_subgroupsSeparator.gameObject.SetActive(false);

			foreach(var subgroupInfo in _subgroups) {

				// A subgroup without rewards gets the separator just above it. The separator is
				// moved last before this widget is, so the widget lands after it. It is visible
				// only while the player's points are below the contest limit.
				if (subgroupInfo.rewards == null) {

					_subgroupsSeparator.gameObject.SetActive(PlayerStats.readOnly.profile != null &&
						PlayerStats.readOnly.profile.contestPoints < _contest.limit);
					_subgroupsSeparator.SetAsLastSibling();

					var textComponent = _subgroupsSeparator.GetComponentInChildren<Text>();

					if (textComponent != null && PlayerStats.readOnly.contestStats != null && PlayerStats.readOnly.contestStats.contest != null) {
						int limit = (int) PlayerStats.readOnly.contestStats.contest.limit;
						// The localized text has {amount} replaced by the limit. For example, a
						// limit of 50 gives "Earn 50 points" with the fallback string.
						textComponent.text = LocalizationData.instance.GetString("contest_earn_n_points", "Earn {amount} points", limit).Replace("{amount}", limit.ToString());
					} else {
						Debug.LogError("ContestScreenView: can't set separator's text - cant find component!", _subgroupsSeparator.gameObject);
					}
				
				}
				
				ContestSubgroupWidget subgroupWidget = null;
				
				// Moving each reused widget to last keeps children in subgroup order.
				if (spareGroups.Count > 0) {
					subgroupWidget = spareGroups[0];
					subgroupWidget.gameObject.SetActive(true);
					subgroupWidget.transform.SetAsLastSibling();
					spareGroups.RemoveAt(0);
				} else {
					subgroupWidget = Instantiate(_subgroupWidgetPrefab.gameObject, _subgroupsContainer).GetComponent<ContestSubgroupWidget>();
				}

				subgroupWidget.SetData(subgroupInfo, OnSuperRewardPressed);

			}

		}


		private void OnSuperRewardPressed(ContestPrizes prizes, Transform anchor) {
			_prizeDetailsPanel.Show(prizes, anchor);
		}


		public void OnBackButtonClicked() {
			_viewModel.ShowPreviousScreen();
		}


		public void OnRulesButtonClicked() {
			_viewModel.ShowContestRules();
		}
		
	}
}
