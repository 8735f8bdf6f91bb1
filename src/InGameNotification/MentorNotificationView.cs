/*
 * Shows a slide-in notice that the player's mentor has logged in, with avatar and a write button.
 * Init wires the base panel, subscribes to the invoker and sends an action command when the write
 * button is pressed. A show command builds gendered text and loads the avatar; a hide or action
 * command slides the panel out. The close button sends a close command through the same invoker.
 */
using Kiss.Player;
using Kiss.UI;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.InGameNotification
{
	public class MentorNotificationView : BaseNotificationView, IMentorNotificationView
	{
		[SerializeField] PlayerAvatar _avatar;
		[SerializeField] TextWithImages _infoText;
		[SerializeField] Button _writeButton;

		/// <summary>
		/// {gender} becomes "male" or "female"; any gender other than Male uses "female".
		/// </summary>
		const string _keyLocTemplate = @"unity_mentor_login_{gender}";

		readonly INotificationCommandAction<INotificationModelMentor> _mentorCommand = new NotificationCommandAction();
		readonly INotificationCommandClose<INotificationModelMentor> _closedCommand = new NotificationCommandClose<INotificationModelMentor>();

		GameObject IMentorNotificationView.gameObject { get { return gameObject; } }

		INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>> _comandsInvoker;

		public void Init(INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>> comandsInvoker, ISharedNotificationSettings sharedSettings)
		{
			base.Init(sharedSettings);

			_comandsInvoker = comandsInvoker;
			_comandsInvoker.onUpdated += OnUpdated;

			_writeButton.onClick.RemoveAllListeners();
			_writeButton.onClick.AddListener(() => _comandsInvoker.Execute(_mentorCommand));
		}

		private void OnUpdated(INotificationCommand<INotificationModelMentor> command, INotificationModelMentor model)
		{
			// The write-button command also hides the panel once onUpdated reports it.
			if (command is INotificationCommandActionShow<INotificationModelMentor>) Show(model);
			else if (command is INotificationCommandActionHide<INotificationModelMentor> ||
				command is INotificationCommandAction<INotificationModelMentor>) Hide();
		}

		void OnDestroy()
		{
			_comandsInvoker.onUpdated -= OnUpdated;
		}

		void Show(INotificationModelMentor model)
		{
			var mentor = model.mentor;

			var sGender = mentor.gender == Mellemex.Utils.Gender.Male ? "male" : "female";
			var key = _keyLocTemplate.Replace("{gender}", sGender);

			// The template's {name} is replaced by the mentor's name with icons, which is why the
			// text field accepts images.
			_infoText.textWithImages = LocalizationData.instance.GetString(key, "{name} log in")
				.Replace("{name}", mentor.GetNameWithIcons());

			_avatar.LoadAvatar(mentor.photo);

			base.Show();
		}

		protected override void OnClickCloseButton()
		{
			base.OnClickCloseButton();

			_comandsInvoker.Execute(_closedCommand);
		}
	}
}
