/*
 * Shows a slide-in notice that another player sent a gift, with sender, gift image and count. Init
 * wires the base panel, subscribes to the invoker and makes the gift button execute a fresh gift
 * command holding the avatar's RectTransform. A show command fills the panel and slides it in; a
 * hide or gift command slides it out. The close button sends a close command through the same
 * invoker.
 */
using Kiss.Config;
using Kiss.Player;
using Kiss.UI;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.InGameNotification
{
	public class GiftNotificationView : BaseNotificationView, IGiftNotificationView
	{
		[SerializeField] RemoteRawImage _gift;
		[SerializeField] PlayerAvatar _avatar;
		[SerializeField] Text _infoText;
		[SerializeField] TextWithImages _name;
		[SerializeField] Button _giftButton;

		/// <summary>
		/// Color and size go into the rich-text tags around the gift count.
		/// </summary>
		const string _giftCountColor = "#ed0c4e";

		const string _keyTxtGiftedM = "gift_popup_txt_gifted_male";
		const string _keyTxtGiftedF = "gift_popup_txt_gifted_female";
		const string _keyTxtPieces = "gift_popup_txt_pieces";

		uint _giftCountSize = 21;

		readonly INotificationCommandClose<INotificationModelGift> _closedCommand = new NotificationCommandClose<INotificationModelGift>();

		GameObject IGiftNotificationView.gameObject { get { return gameObject; } }

		INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>> _comandsInvoker;

		public void Init(INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>> comandsInvoker, ISharedNotificationSettings sharedSettings)
		{
			base.Init(sharedSettings);

			_comandsInvoker = comandsInvoker;
			_comandsInvoker.onUpdated += OnUpdated;

			_giftButton.onClick.RemoveAllListeners();
			// A new command is made per click; the `as` cast yields null if the avatar's transform
			// is not a RectTransform.
			_giftButton.onClick.AddListener(() => _comandsInvoker.Execute(new NotificationCommandGift(_avatar.transform as RectTransform)));
		}

		private void OnUpdated(INotificationCommand<INotificationModelGift> command, INotificationModelGift model)
		{
			if (command is INotificationCommandGiftShow<INotificationModelGift>) Show(model);
			else if (command is INotificationCommandGiftHide<INotificationModelGift> ||
				command is INotificationCommandGift<INotificationModelGift>) Hide();
		}

		void OnDestroy()
		{
			_comandsInvoker.onUpdated -= OnUpdated;
		}

		void Show(INotificationModelGift model)
		{
			_name.textWithImages = model.sender.GetNameWithIcons();

			// For a blacklisted sender the avatar is reset instead of loading the photo; the name
			// is still shown.
			if (model.isPlayerInBlackList)
			{
				_avatar.Reset();
			}
			else
			{
				_avatar.LoadAvatar(model.sender.photo);
			}

			string key = string.Empty;
			switch (model.sender.gender)
			{
				case Mellemex.Utils.Gender.Female: key = _keyTxtGiftedF; break;
				case Mellemex.Utils.Gender.Male: key = _keyTxtGiftedM; break;
			}

			_gift.Load(Config.Gift.GetUrl(model.giftId));
			// With Unity rich text and a count of 3 this gives "sent you
			// <color=#ed0c4e><size=21><b>3 pc</b></size></color>", so only the count and unit are
			// colored, sized and bold.
			_infoText.text = string.Format("{0} <color={3}><size={4}><b>{1} {2}</b></size></color>",
				LocalizationData.instance.GetString(key, "sent you"),
				model.giftCount.ToString(),
				LocalizationData.instance.GetString(_keyTxtPieces, "pc"),
				_giftCountColor,
				_giftCountSize.ToString());

			base.Show();
		}

		protected override void OnClickCloseButton()
		{
			base.OnClickCloseButton();

			_comandsInvoker.Execute(_closedCommand);
		}
	}
}
