/*
 * One row of a clan rating. It shows the place, emblem, name, member count and points, highlights
 * the player's own clan, and opens the clan screen when pressed. The public Initialize fills the
 * row through the private overload and then SetPoints, which can also be called alone to update
 * the score. The clan reference is kept for OnPressed, so pressing a row before it is initialized
 * only logs an error.
 */
using System.Diagnostics;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Clans;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Kiss.UI
{
	public class RatingClanSlot : ValidateMonoBehaviour
	{
		[SerializeField] private ImageEx _firstPlaceIcon;
		[SerializeField] private Text _placeCaption;

		[SerializeField] private RemoteRawImage _clubIcon;
		[SerializeField] private TextWithImages _nameCaption;

		[SerializeField] private Text _userAmountCaption;
		[SerializeField] private Text _pointsCaption;

		[SerializeField] private ImageEx _select;

		private int _levelPlaceId;
		private Clan _clan;

		[SerializeField] private Color _firstPlaceColor = Color.white;
		[SerializeField] private Color _notFirstPlaceColor = Color.black;

		/// <summary>
		/// hiddenPlace hides the place block and its icon. medal decides both the icon and the
		/// colour of the place text.
		/// </summary>
		public void Initialize(Clan clan, int place, int points, bool hiddenPlace, bool medal)
		{
			Initialize(clan, place, hiddenPlace, medal);
			SetPoints(points);
		}
		private void Initialize(Clan clan, int place, bool hiddenPlace, bool medal)
		{
			_clan = clan;
			
			if(_firstPlaceIcon != null)
			{
				// The icon needs a medal and a visible place, but the colour follows medal alone.
				_firstPlaceIcon.enabled = (medal && !hiddenPlace);
				_placeCaption.color = medal ? _firstPlaceColor : _notFirstPlaceColor;
				_firstPlaceIcon.transform.parent.gameObject.SetActive(!hiddenPlace);
			}
			// Example: place 4 without a medal reads "4.", while place 2 with a medal reads "2".
			_placeCaption.text = place.ToString() + (!medal ? "." : string.Empty);

			// 20 is the capacity shown when the config has no clans section, so the count still
			// reads like "12/20".
			int clanMaxCapacity = GameConfig.instance.clans != null? GameConfig.instance.clans.maxCapacity : 20;

			_userAmountCaption.text = $"{clan.clanInfo.usersCount}/{clanMaxCapacity}";
			if (GameConfig.instance.clans != null)
			{
				_clubIcon.Load(GameConfig.instance.clans.GetClanEmblemUrl(clan.clanInfo.icon), 0.3f);
			}
			_nameCaption.textWithImages = _clan.clanInfo.name;

			if(_select != null)
			{
				// The selection highlight marks the row of the player's own clan, compared by id
				// cast to int.
				_select.gameObject.SetActive(PlayerStats.readOnly.profile != null && (int)clan.clanInfo.id == PlayerStats.readOnly.profile.clanId);
			}
		}

		public void SetPoints(int points)
		{
			// Points are cast to ulong for the short number formatter, which is given 1 as its
			// argument.
			_pointsCaption.text = ((ulong)points).ToStringShort(1);
		}

		public void OnPressed()
		{
            if (_clan == null)
            {
                UnityEngine.Debug.LogError("RatingClubSlot: OnPressed: _clan is null");
                return;
            }

			// The player's own clan opens the clan screen with a null parameter, while other clans
			// pass their id.
			if (PlayerStats.readOnly.profile != null && (int)_clan.clanInfo.id == PlayerStats.readOnly.profile.clanId)
			{
				LoadingScreen.instance.Show(new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ClanScreen>, null));
			}
			else
			{
				LoadingScreen.instance.Show(new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ClanScreen>, (int)_clan.clanInfo.id));
			}
		}
	}
}
