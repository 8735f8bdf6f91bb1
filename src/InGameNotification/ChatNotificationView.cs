/*
 * Shows a slide-in notice that another player mentioned the user in a chat dialogue. Init wires
 * the base panel, subscribes to the invoker and sends a chat command when the chat button is
 * pressed. On a show command the sender's name, avatar and a gendered text are filled in and the
 * panel slides in; a hide or chat command slides it out. The close button sends a close command
 * through the same invoker.
 */
using Kiss.Player;
using Kiss.UI;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.InGameNotification
{
	public class ChatNotificationView : BaseNotificationView, IChatNotificationView
	{
		[SerializeField] PlayerAvatar _avatar;
		[SerializeField] Text _infoText;
		[SerializeField] TextWithImages _name;
		[SerializeField] Button _chatButton;

		const string _keyInfoM = "chat_popup_info_male";
		const string _keyInfoF = "chat_popup_info_female";

		/// <summary>
		/// Reused for every button press.
		/// </summary>
		readonly INotificationCommandChat<INotificationModelChat> _chatCommand = new NotificationCommandChat();
		readonly INotificationCommandClose<INotificationModelChat> _closedCommand = new NotificationCommandClose<INotificationModelChat>();

		GameObject IChatNotificationView.gameObject { get { return gameObject; } }

		INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>> _comandsInvoker;

		public void Init(INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>> comandsInvoker, ISharedNotificationSettings sharedSettings)
		{
			base.Init(sharedSettings);

			_comandsInvoker = comandsInvoker;
			_comandsInvoker.onUpdated += OnUpdated;

			// Clearing first prevents a second Init from adding a duplicate handler.
			_chatButton.onClick.RemoveAllListeners();
			_chatButton.onClick.AddListener(() => _comandsInvoker.Execute(_chatCommand));
		}

		private void OnUpdated(INotificationCommand<INotificationModelChat> command, INotificationModelChat model)
		{
			// The chat command also counts as a hide, so opening the chat removes the panel once
			// onUpdated reports it.
			if (command is INotificationCommandChatShow<INotificationModelChat>) Show(model);
			else if (command is INotificationCommandChatHide<INotificationModelChat> ||
				command is INotificationCommandChat<INotificationModelChat>) Hide();
		}

		void OnDestroy()
		{
			_comandsInvoker.onUpdated -= OnUpdated;
		}

		void Show(INotificationModelChat model)
		{
			_name.textWithImages = model.sender.GetNameWithIcons();
			_avatar.LoadAvatar(model.sender.photo);

			// For any gender other than Female or Male the key stays string.Empty.
			string key = string.Empty;
			switch (model.sender.gender)
			{
				case Mellemex.Utils.Gender.Female: key = _keyInfoF; break;
				case Mellemex.Utils.Gender.Male: key = _keyInfoM; break;
			}
			_infoText.text = LocalizationData.instance.GetString(key, "mentioned you in a dialogue");

			base.Show();
		}

		protected override void OnClickCloseButton()
		{
			base.OnClickCloseButton();

			_comandsInvoker.Execute(_closedCommand);
		}
	}
}
