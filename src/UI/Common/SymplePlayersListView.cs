/*
 * Builds a scrollable clan member list from profile rows with a separator between each pair of
 * consecutive rows. For n players it keeps n row views and n-1 separators, and row i's separator
 * sits at index i. Initialize rebuilds everything sorted by clan points. AddParticipant appends
 * and RemoveParticipant deletes while keeping that pairing and renumbering. Row callbacks are
 * routed to this view's events and to a shared hint popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Common
{
	public class SymplePlayersListView : ValidateMonoBehaviour
	{
		[Header("Controls")]
		[SerializeField]
		private ScrollRect _scroll;
		[SerializeField]
		private Transform _playersContainer;
		[SerializeField]
		private GameObject _noPlayersMock;
		[SerializeField]
		private PopupWithText _hintPopup;

		[Header("Prefabs")]
		[SerializeField]
		private PlayerDataView _playerPrefab;
		[SerializeField]
		private GameObject _separatorPrefab;

		private List<PlayerDataView> _playerViews = new List<PlayerDataView>();
		private List<GameObject> _separatorViews = new List<GameObject>();

		public event Action<Profile> onShowParticipaterProfile;
		public event Action<Profile> onDeleteParticipaterFromClan;
		public event Action<Profile> onClickOnName;

		public void Initialize(List<Profile> players, ulong ownerId, bool isCanDelete)
		{
			// Old rows and separators are destroyed before rebuilding so repeated Initialize calls
			// do not duplicate content.
			foreach (PlayerDataView player in _playerViews)
			{
				player.Reset();
				Destroy(player.gameObject);
			}

			foreach (GameObject separator in _separatorViews)
			{
				Destroy(separator.gameObject);
			}

			_playerViews.Clear();
			_separatorViews.Clear();

			// A null or empty list shows the placeholder and leaves no rows.
			if (players == null || players.Count == 0)
			{
				_noPlayersMock.SetActive(true);
				return;
			}

			_noPlayersMock.SetActive(false);

			// Highest clan points come first and get number 1.
			players = players.OrderByDescending(player => player.clanPoints).ToList();

			int count = players.Count;
			_playerViews = new List<PlayerDataView>(count);
			// Separator capacity is one less than the row count, e.g. 3 players get 2 separators.
			_separatorViews = new List<GameObject>(count - 1);

			for (int i = 0; i < count; ++i)
			{
				Profile profile = players[i];
				int number = i + 1;

				PlayerDataView playerView = Instantiate(_playerPrefab, _playersContainer);
				_playerViews.Add(playerView);
				playerView.Initialize(number, profile, profile.userId == ownerId, isCanDelete);
				// This copies the event's current delegate. Handlers subscribed later are not seen
				// by this row, unlike the wrapped callbacks below, which read the event at click
				// time.
				playerView.onDeleteParticipaterFromClan = onDeleteParticipaterFromClan;
				playerView.onShowPointsHint = target =>
				{
					ShowPopup(target, LocalizationData.instance.GetString("clan_points_player_description", "The number of points of the club league that the player scored in the current round"));
				};
				playerView.onShowParticipaterProfile = (payerProfile) =>
				{
					onShowParticipaterProfile?.Invoke(payerProfile);
				};

				playerView.onClickOnName = (payerProfile) =>
				{
					onClickOnName?.Invoke(payerProfile);
				};
				
				// No separator is added after the last row.
				if (number == count)
				{
					break;
				}

				GameObject separator = Instantiate(_separatorPrefab, _playersContainer);
				_separatorViews.Add(separator);
			}

			// A value of 1 scrolls the list back to the top.
			_scroll.verticalNormalizedPosition = 1f;
		}

		/// <summary>
		/// Appends at the bottom without re-sorting, numbered count+1. A null profile is ignored.
		/// </summary>
		public void AddParticipant(Profile profile, ulong ownerId, bool isCanDelete)
		{
			if (profile == null)
			{
				return;
			}

			_noPlayersMock.SetActive(false);

			int count = _playerViews.Count;
			// A separator goes before the new row only when a row already exists, which keeps n-1
			// separators.
			if (count > 0)
			{
				GameObject separator = Instantiate(_separatorPrefab, _playersContainer);
				_separatorViews.Add(separator);
			}

			int number = count + 1;

			PlayerDataView playerView = Instantiate(_playerPrefab, _playersContainer);
			_playerViews.Add(playerView);
			playerView.Initialize(number, profile, profile.userId == ownerId, isCanDelete);
			playerView.onDeleteParticipaterFromClan = onDeleteParticipaterFromClan;
			playerView.onShowPointsHint = target =>
			{
				ShowPopup(target, LocalizationData.instance.GetString("clan_points_player_description", "The number of points of the club league that the player scored in the current round"));
			};
			playerView.onShowParticipaterProfile = (payerProfile) =>
			{
				onShowParticipaterProfile?.Invoke(payerProfile);
			};

			playerView.onClickOnName = (payerProfile) =>
			{
				onClickOnName?.Invoke(payerProfile);
			};
		}

		public void RemoveParticipant(Profile profile)
		{
			int count = _playerViews.Count;

			// Linear search by userId. Only the first match is removed, and no match changes
			// nothing.
			for (int i = 0; i < count; i++)
			{
				PlayerDataView participantView = _playerViews[i];

				if (participantView.IsItGivenUser(profile))
				{
					DeletePlayerDataView(participantView);
					return;
				}
			}
		}

		private void DeletePlayerDataView(PlayerDataView player)
		{
			// Counts are taken before removal so the last-row test uses the old size.
			int count = _playerViews.Count;
			int count1 = _separatorViews.Count;

			int indexForRevoveingPlayers = _playerViews.IndexOf(player);
			PlayerDataView remouveView = _playerViews[indexForRevoveingPlayers];
			remouveView.Reset();
			_playerViews.Remove(remouveView);
			Destroy(remouveView.gameObject);

			if (count1 > 0)
			{
				GameObject remouveSeparator;
				// Removing the last row drops the separator above it, and any other row drops the
				// one below it. With rows [A,B,C] and separators [s0,s1], removing C drops s1, B
				// drops s1 and A drops s0. A single row has no separator.
				if (indexForRevoveingPlayers == count - 1)
				{
					remouveSeparator = _separatorViews[count1 - 1];
				}
				else
				{
					remouveSeparator = _separatorViews[indexForRevoveingPlayers];
				}

				_separatorViews.Remove(remouveSeparator);
				Destroy(remouveSeparator.gameObject);
			}

			// Numbers are rewritten 1..n in list order after every removal.
			ReorganizeNumbers();
		}

		private void ReorganizeNumbers()
		{
			int count = _playerViews.Count;

			for (int j = 0; j < count; j++)
			{
				int i = j + 1;
				PlayerDataView participantView = _playerViews[j];
				participantView.Initialize(i);
			}
		}
		
		private void ShowPopup(RectTransform target, string text)
		{

			// The target rect is converted into the screen rect's space so the popup arrow points
			// at the points field.
			_hintPopup.Show(target.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform), text);
		}
	}
}
