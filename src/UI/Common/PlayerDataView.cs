/*
 * Renders one clan member row with a number, avatar, name, points and owner mark. Button clicks
 * are forwarded through public delegates that the owning list assigns. Initialize must run before
 * IsItGivenUser, since that compares against the stored profile.
 */
using System;
using Kiss.Player;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Common
{
	public class PlayerDataView : ValidateMonoBehaviour
	{

		[Header("Options")]
		[SerializeField]
		private int maxCharInName = 20;
		[Header("Controls")]
		[SerializeField]
		private Button _playerButton;
		[SerializeField]
		private Button _nameButton;
		[SerializeField]
		private Button _deleteButton;
		[SerializeField]
		private Text _number;
		[SerializeField]
		private PlayerAvatar _avatar;
		[SerializeField]
		private TextWithImages _name;
		[SerializeField]
		private GameObject _owner;
		[SerializeField]
		private Text _points;
		[SerializeField]
		private RectTransform _pointsRect;
		[SerializeField]
		private Button _pointsButton;

		public Action<Profile> onShowParticipaterProfile;
		public Action<Profile> onDeleteParticipaterFromClan;
		public Action<RectTransform> onShowPointsHint;
		public Action<Profile> onClickOnName;

		private Profile _user;

		public bool IsItGivenUser(Profile user)
		{
			// Matches on userId only, so two different Profile objects for the same user count as
			// equal.
			return _user.userId == user.userId;
		}

		/// <summary>
		/// Renumbers an existing row without touching its profile or listeners; used after a row
		/// above it is removed.
		/// </summary>
		public void Initialize(int number)
		{
			_number.text = number.ToString() + ".";
		}

		public void Initialize(int number, Profile user, bool isOwner, bool isCanDelete)
		{
			// The delete button appears only for non-owners when deletion is allowed, e.g. isOwner
			// false and isCanDelete true.
			_deleteButton.gameObject.SetActive(!isOwner && isCanDelete);
			Initialize(number, user, isOwner);
		}

		private void Initialize(int number, Profile user, bool isOwner)
		{
			_owner.SetActive(isOwner);
			SetupData(number, user);
			// Listeners are cleared before adding so a reused row fires each callback once.
			_deleteButton.onClick.RemoveAllListeners();
			_playerButton.onClick.RemoveAllListeners();
			_pointsButton.onClick.RemoveAllListeners();
			_nameButton.onClick.RemoveAllListeners();
			// The lambdas read _user at click time, so they pass the profile from the latest
			// SetupData.
			_deleteButton.onClick.AddListener(() => { onDeleteParticipaterFromClan(_user); });
			_playerButton.onClick.AddListener(() => { onShowParticipaterProfile(_user); });
			_pointsButton.onClick.AddListener(() => { onShowPointsHint(_pointsRect); });
			_nameButton.onClick.AddListener(() => { onClickOnName(_user); });
		}

		public void Reset()
		{
			_avatar.Reset();
		}

		private void SetupData(int number, Profile user)
		{
			_number.text = number.ToString() + ".";
			_user = user;
			Kiss.Stats.PlayerStatsReadOnly playerStats = Kiss.Stats.PlayerStats.readOnly;

			// A blacklisted player gets a reset avatar instead of loading their photo.
			if (playerStats.blackList != null && playerStats.blackList.IsPlayerInBlackList(user.userId))
			{
				_avatar.Reset();
			}
			else
			{
				_avatar.LoadAvatar(user.photo);
			}

			// The name is cut to maxCharInName, 20 by default, with small icons added.
			_name.textWithImages = user.GetNameWithIcons(IconSize.Small, maxCharInName);
			_points.text = user.clanPoints.ToEngineeringNotation();
		}
	}
}
