/*
 * Shows a timed notice that another player mentioned the local player in a chat, with the sender's
 * avatar, name with icons and a gender-keyed localized line. Show fills the view and restarts the
 * countdown. Pressing the popup opens the room screen for the stored sender; closing it or letting
 * the timer run out hides it.
 */
using System.Collections;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	public class ChatPopup : IHeaderPopup
	{
		[SerializeField]
		private PlayerAvatar _avatar;

		[SerializeField]
		private TextWithImages _name;

		[SerializeField]
		private Text _infoTxt;

		private Player.ProfileReadOnly _senderProfile;

		private const string _keyInfoM = "chat_popup_info_male";
		private const string _keyInfoF = "chat_popup_info_female";

		public void Show(Player.ProfileReadOnly sender, string msg, float time)
		{
			visible = true;

			_senderProfile = sender;

			// A sender on the local blacklist gets a reset avatar, and their photo is not loaded.
			if (ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.blackList != null && ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.blackList.IsPlayerInBlackList(sender.userId))  
			{
				_avatar.Reset();
			}
			else
			{
				_avatar.LoadAvatar(sender.photo);
			}
			_name.textWithImages = sender.GetNameWithIcons(IconSize.Small);
			// Any gender besides Female and Male keeps this empty key for the lookup below.
			string key = string.Empty;
			if (_senderProfile.gender == Gender.Female)
			{
				key = _keyInfoF;
			}
			else if (_senderProfile.gender == Gender.Male)
			{
				key = _keyInfoM;
			}
			_infoTxt.text = Utils.LocalizationData.instance.GetString(key, "mentioned you in a dialogue");

			// Stopping older coroutines first means a repeated Show restarts the countdown.
			// Otherwise an earlier timer could hide the popup too soon.
			StopAllCoroutines();
			StartCoroutine(TimerLoop(time));
		}

		public void OnChatPressed()
		{
			//open a chat room
			SingletonMonoBehaviour<UIManager>.instance.ShowScreen<RoomScreen>(new OpenChatParameter
				{
					senderProfile = _senderProfile,
				});
			visible = false;
		}

		public void OnClosePressed()
		{
			StopAllCoroutines();
			visible = false;
		}

		private IEnumerator TimerLoop(float time)
		{
			const float step = 0.2f;
			// Counts down in 0.2 second steps. A time of zero or less skips the loop and hides the
			// popup as soon as the coroutine starts.
			while (time > 0)
			{
				time -= step;
				yield return new WaitForSeconds(step);
			}
			visible = false;
		}
	}
}
