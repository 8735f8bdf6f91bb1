/*
 * Shows one room player in the multiple-gifts strip with an avatar and a shortened first name. It
 * also stores the seat position and player, which the panel uses to match widgets, and exposes the
 * gift animation target.
 */
using Kiss.Room;
using UnityEngine;

namespace Kiss.UI
{
	public class MultipleGiftsPanelWidget : MonoBehaviour 
	{
		public RectTransform giftTarget;
		[SerializeField] private PlayerAvatar _avatar;
		[SerializeField] private TextWithImages _userName;
		private const int maxCharInName = 10;

		public int position{get; private set;}
		public PlayerReadOnly player{ get; private set;}

		public void Initialize(int pos, PlayerReadOnly player)
		{
			position = pos;
			this.player = player;

			_avatar.LoadAvatar(player.profile.photo);
			_userName.textWithImages = GetShortName(player.profile.firstName);
		}

		/// <summary>
		/// Names longer than 10 characters keep their first 9 characters plus "..", so a
		/// 12-character name becomes 11 characters; a name of exactly 10 characters is kept whole.
		/// </summary>
		string GetShortName(string name)
		{
			if(name.Length > maxCharInName)
			{
				return name.Substring(0,  9) + "..";
			}
			return name;
		}

	}
}
