/*
 * Shows a kiss request from another player with avatar, countdown and a kiss button, and tracks
 * whether the kiss is mutual. The two KissState fields, reset on each show, record this player's
 * and the partner's answers. Tapping kiss or a reported answer updates these fields: when both
 * agree, a success text appears and the panel closes after hideDelayTime. A partner refusal before
 * this player answers closes at once. Timer commands rewrite the countdown text; closing sends a
 * close command through the shared invoker.
 */
using Kiss.Player;
using Kiss.UI;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.InGameNotification
{
	public class KissNotificationView : BaseNotificationView, IKissNotificationView
	{
		[SerializeField] PlayerAvatar _avatar;
		[SerializeField] Text _infoText;
		[SerializeField] TextWithImages _name;
		[SerializeField] Button _kissButton;
		[SerializeField] GameObject _timerContainer;
		[SerializeField] Text _timerText;

		[Header("Options")]
		[SerializeField] Color _colorFlirt;
		[SerializeField] Color _colorWait;

		/// <summary>
		/// Seconds the success message stays before the delayed close.
		/// </summary>
		const float hideDelayTime = 1.0f;

		const string _keyWait = "kiss_popup_wait";
		const string _keyFlirt = "kiss_popup_flirt";

		readonly INotificationCommandKiss<INotificationModelKiss> _kissCommand = new NotificationCommandKiss();
		readonly INotificationCommandClose<INotificationModelKiss> _closedCommand = new NotificationCommandClose<INotificationModelKiss>();

		GameObject IKissNotificationView.gameObject { get { return gameObject; } }

		INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>> _comandsInvoker;

		/// <summary>
		/// Answer states for the current request; Show resets both to waiting.
		/// </summary>
		KissState _kissByMe = KissState.waiting;
		KissState _kissByOther = KissState.waiting;

		public void Init(INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>> comandsInvoker, ISharedNotificationSettings sharedSettings)
		{
			base.Init(sharedSettings);

			_comandsInvoker = comandsInvoker;
			_comandsInvoker.onUpdated += OnUpdated;

			_kissButton.onClick.RemoveAllListeners();
			_kissButton.onClick.AddListener(() => _comandsInvoker.Execute(_kissCommand));
		}

		private void OnUpdated(INotificationCommand<INotificationModelKiss> command, INotificationModelKiss model)
		{
			// Unlike the other views, the kiss command does not hide the panel; it and the
			// my-answer command both go to OnKissButtonClicked, so a tap and an answer reported
			// elsewhere take the same path.
			if (command is INotificationCommandKissShow<INotificationModelKiss>) Show(model);
			else if (command is INotificationCommandKissHide<INotificationModelKiss>) Hide();
			else if (command is INotificationCommandKiss<INotificationModelKiss>) OnKissButtonClicked();
			else if (command is INotificationCommandKissPartnerAnswer<INotificationModelKiss>) PartnerKissAnswer(model);
			else if (command is INotificationCommandKissMyAnswer<INotificationModelKiss>) OnKissButtonClicked();
			else if (command is INotificationCommandTimer<INotificationModelKiss>) _timerText.text = Mathf.CeilToInt(model.timer).ToString() + LocalizationData.instance.GetString("sec_short", "s");
		}

		void OnDestroy()
		{
			_comandsInvoker.onUpdated -= OnUpdated;
		}

		void Show(INotificationModelKiss model)
		{
			_kissButton.gameObject.SetActive(true);
			_kissByMe = KissState.waiting;
			_kissByOther = KissState.waiting;

			_timerContainer.SetActive(true);

			_infoText.text = string.Empty;
			// Activated here as well as in Move.
			gameObject.SetActive(true);

			_name.textWithImages = model.sender.GetNameWithIcons();

			if (model.isPlayerInBlackList)
			{
				_avatar.Reset();
			}
			else
			{
				_avatar.LoadAvatar(model.sender.photo);
			}

			base.Show();
		}

		void PartnerKissAnswer(INotificationModelKiss model)
		{
			switch (model.partnerKissAnswer)
			{
				// Any other answer value is ignored.
				case Room.PlayerAnswer.Yes: PartnerKissYes(); break;
				case Room.PlayerAnswer.No: PartnerKissNo(); break;
			}
		}

		void PartnerKissYes()
		{
			_kissByOther = KissState.agree;

			// Success fires on whichever agreement arrives second.
			if (_kissByMe == KissState.agree)
				FlirtSuccess();
		}

		void PartnerKissNo()
		{
			_kissByOther = KissState.refuse;

			// If this player already agreed, a refusal is only recorded and the panel stays.
			if (_kissByMe == KissState.waiting)
				OnClickCloseButton();
		}

		void OnKissButtonClicked()
		{
			// Hiding the button blocks a second tap on the same request.
			_kissButton.gameObject.SetActive(false);
			_kissByMe = KissState.agree;

			switch (_kissByOther)
			{
				case KissState.agree: StopAllCoroutines(); FlirtSuccess(); break;
				case KissState.waiting: FlirtWait(); break;
				case KissState.refuse: OnClickCloseButton(); break;
			}
		}

		void FlirtSuccess()
		{
			ShowInfo(_colorFlirt, LocalizationData.instance.GetString(_keyFlirt, "It was a mutual kiss!"));
			_timerContainer.SetActive(false);

			// Invoke looks the method up by name on this object, so the override runs after the
			// delay; renaming the method breaks this silently.
			Invoke("OnClickCloseButton", hideDelayTime);
		}

		void FlirtWait()
		{
			ShowInfo(_colorWait, LocalizationData.instance.GetString(_keyWait, "Waiting for an answer..."));
		}

		void ShowInfo(Color infoColor, string infoText)
		{
			_infoText.color = infoColor;
			_infoText.text = infoText;
		}

		protected override void OnClickCloseButton()
		{
			base.OnClickCloseButton();

			_comandsInvoker.Execute(_closedCommand);
		}
	}
}
