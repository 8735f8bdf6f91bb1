/*
 * Runs a timed kiss prompt between the local player and a partner, keeping both answers in two
 * KissState fields. Show resets both to waiting and starts a visible countdown. The kiss button
 * reports Yes through the caller's callback, and PartnerKissAnswer feeds in the partner's answer.
 * When both agree, a success message shows for _closeTime seconds before the popup hides. A
 * refusal hides it once the local player has agreed, and closing without agreeing reports No.
 */
using System.Collections;
using System.Text;
using Kiss.Room;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	public class KissPopup : IHeaderPopup
	{
		[SerializeField]
		private PlayerAvatar _avatar;

		[SerializeField]
		private GameObject _timerField;

		[SerializeField]
		private TextWithImages _name;

		[SerializeField]
		private Text _infoTxt;

		[SerializeField]
		private GameObject _kissBtn;

		[SerializeField]
		private Color _colorFlirt;

		[SerializeField]
		private Color _colorWait;

		private System.Action<PlayerAnswer> _onKissPressed;

		private const string _keyWait = "kiss_popup_wait";
		private const string _keyFlirt = "kiss_popup_flirt";

		/// <summary>
		/// Reset on each Show, so whichever answer arrives second decides the outcome.
		/// </summary>
		private KissState _kissByMe = KissState.waiting;
		private KissState _kissByOther = KissState.waiting;
		private float _closeTime = 2f;


		public void Show(Player.Profile profile, float time, System.Action<PlayerAnswer> onKissPressed)
		{
			visible = true;

			_kissByMe = KissState.waiting;
			_kissByOther = KissState.waiting;

			_kissBtn.SetActive(true);
			_timerField.SetActive(true);
			_infoTxt.text = string.Empty;

			_name.textWithImages = profile.GetNameWithIcons(IconSize.Small);
			if (ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.blackList != null && ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.blackList.IsPlayerInBlackList(profile.userId))  
			{
				_avatar.Reset();
			}
			else
			{
				_avatar.LoadAvatar(profile.photo);
			}

			_onKissPressed = onKissPressed;

			StopAllCoroutines();
			StartCoroutine(TimerLoop(time));
		}

		public void OnKissPressed()
		{
			if (_onKissPressed != null)
			{
				_onKissPressed(PlayerAnswer.Yes);
			}

			_kissBtn.SetActive(false);
			_kissByMe = KissState.agree;
			// The partner's earlier answer decides the next step: success, a waiting message, or
			// hiding if they already refused.
			switch (_kissByOther)
			{
				case KissState.agree:
					StopAllCoroutines();
					StartCoroutine(FlirtSuccess());
					break;

				// The countdown keeps running while waiting, so the popup still hides when time
				// runs out.
				case KissState.waiting:
					FlirtWait();
					break;

				case KissState.refuse:
					StopAllCoroutines();
					visible = false;
					break;
			}
		}

		public void OnClosePressed()
		{
			StopAllCoroutines();

			// Closing after agreeing sends no second answer; closing before agreeing sends No.
			if (_onKissPressed != null && _kissByMe != KissState.agree)
			{
				_onKissPressed(PlayerAnswer.No);
			}
			visible = false;
		}

		public void PartnerKissAnswer(PlayerAnswer answer)
		{
			switch (answer)
			{
				case PlayerAnswer.Yes:
					PartnerKissYes();
					break;

				case PlayerAnswer.No:
					PartnerKissNo();
					break;
			}
		}

		private void PartnerKissYes()
		{
			_kissByOther = KissState.agree;
			if (_kissByMe == KissState.agree)
			{
				StopAllCoroutines();
				StartCoroutine(FlirtSuccess());
			}
		}

		private void PartnerKissNo()
		{
			_kissByOther = KissState.refuse;
			// A refusal that arrives before the local answer is only recorded. The popup stays
			// until the local player answers, closes it or the timer ends.
			if (_kissByMe == KissState.agree)
			{
				StopAllCoroutines();
				visible = false;
			}
		}

		private void FlirtWait()
		{
			ShowInfo(_colorWait, Utils.LocalizationData.instance.GetString(_keyWait, "Waiting for an answer..."));
		}

		private IEnumerator FlirtSuccess()
		{
			ShowInfo(_colorFlirt, Utils.LocalizationData.instance.GetString(_keyFlirt, "It was a mutual kiss!"));
			_timerField.SetActive(false);

			// Every caller stops the countdown before starting this, so only this delay of
			// _closeTime (2 s by default) ends the popup.
			yield return new WaitForSeconds(_closeTime);
			visible = false;
		}

		private void ShowInfo(Color infoColor, string infoText)
		{
			_infoTxt.color = infoColor;
			_infoTxt.text = infoText;
		}

		private IEnumerator TimerLoop(float time)
		{
			var timer = _timerField.GetComponentInChildren<Text>();
			const float step = 0.2f;
			while (time > 0)
			{
				time -= step;
				// Shows whole seconds plus one. For example, with 2.9 s left after a step,
				// CeilToInt(3.9) is 4 and the label reads "4s" with the fallback suffix.
				timer.text = string.Format("{0}{1}", Mathf.CeilToInt(time + 1), Utils.LocalizationData.instance.GetString("sec_short", "s"));
				yield return new WaitForSeconds(step);
			}
			visible = false;
		}
	}
}
