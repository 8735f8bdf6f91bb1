/*
 * Fills one contest leaderboard row from a ContestUserReadOnly and the place of the subgroup the
 * row sits in. SetUser stores both and then calls Setup. Setup writes the place icon and colour,
 * the name with icons, the avatar and the points. It also shows a highlight overlay when the row
 * belongs to the signed-in player. OnPressed logs a statistic and opens that user's profile screen
 * behind the loading screen, so SetUser must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Stats;
using Kiss.Config;
using Kiss.Basic;
using Kiss.Network;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss.UI.Contest {
	public class ContestPlayerSot : MonoBehaviour {


		[SerializeField] private UnityEngine.UI.ImageEx _placeIcon;
		[SerializeField] private SpriteRef _firstPlaceSprite;
		[SerializeField] private SpriteRef _secondPlaceSprite;
		[SerializeField] private SpriteRef _thirdPlaceSprite;

		[SerializeField] private PlayerAvatar _avatar;
		[SerializeField] private Text _placeText;
		[SerializeField] private TextWithImages _nameText;
		[SerializeField] private Text _pointsText;
		[SerializeField] private UnityEngine.UI.ImageEx _selectOverlayImage;
		[SerializeField] private Color _rewardedPlaceColor;
		[SerializeField] private Color _nonRewardedPlaceColor;
		[SerializeField] private Color _myPlaceColor;
		
		private ContestUserReadOnly _contestUser;
		/// <summary>
		/// Place of the enclosing subgroup, as passed by ContestSubgroupWidget, not the user's own
		/// rank; it chooses the icon and the colour.
		/// </summary>
		private int _subgroupPlace;
		
		public void SetUser(ContestUserReadOnly user, int subgroupPlace) {
			
			_contestUser = user;
			_subgroupPlace = subgroupPlace;
			Setup();
			
		}


		private void Setup() {
			
			SetupPlace();
			
			_nameText.textWithImages = _contestUser.user.GetNameWithIconsAndClanEmblem(IconSize.Small, 0);
			_avatar.LoadAvatar(_contestUser.user.photo);
			_pointsText.text = _contestUser.user.contestPoints.ToString();
			
			// The overlay needs a loaded profile whose userId equals this row's userId; with no
			// profile it stays hidden.
			_selectOverlayImage.gameObject.SetActive(PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.userId == _contestUser.user.userId);
			
		}


		public void OnPressed() {
			
			Statistic.Send(LogKeys.profileOpen, string.Empty, "fromEvent");
			// The profile screen is opened asynchronously with this row's user as its parameter
			// while the loading screen is up.
			LoadingScreen.instance.Show(
				new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<Kiss.UI.PlayerProfile.ProfileScreen>, _contestUser.user),
				true, false);

		}


		private void SetupPlace() {
			
			// Subgroups 1 to 3 show an icon plus the user's own place as text. For example,
			// subgroup place 2 with user place 5 shows the second-place sprite and the text "5".
			bool isPlaceShown = _subgroupPlace <= 3;

			_placeIcon.gameObject.SetActive(isPlaceShown);

			Color placeTextColor;
			
			switch(_subgroupPlace) {
				case 1:
					_placeIcon.sprite = _firstPlaceSprite;
					placeTextColor = _rewardedPlaceColor;
					break;
				case 2:
					_placeIcon.sprite = _secondPlaceSprite;
					placeTextColor = _rewardedPlaceColor;
					break;
				case 3:
					_placeIcon.sprite = _thirdPlaceSprite;
					placeTextColor = _rewardedPlaceColor;
					break;
				default:
					// Past the third subgroup the text is empty, but the colour is still chosen:
					// the "my place" colour for the signed-in player, the non-rewarded colour
					// otherwise.
					placeTextColor = PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.userId == _contestUser.user.userId ? _myPlaceColor : _nonRewardedPlaceColor;
					break;
			}

			_placeText.text = isPlaceShown ? _contestUser.place.ToString() : string.Empty;
			_placeText.color = placeTextColor;

		}
		
	}
}
