/*
 * Displays an in-game chat message notification and turns its button clicks into commands. Init
 * subscribes OnUpdated to the invoker's onUpdated event and wires the reply and private buttons.
 * After that the invoker drives the view: a show command fills the view from the model and shows
 * it, and a hide command or the message command hides it. Clicks go back out through the same
 * invoker, and OnDestroy removes the subscription, so Init has to run before the object is
 * destroyed.
 */
namespace Kiss.InGameNotification
{
    using Kiss.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class MessageNotificationView : BaseNotificationView, IMessageNotificationView
    {
        [SerializeField] private PlayerAvatar _avatar;
        [SerializeField] private TextWithImages _text;
        [SerializeField] private TextWithImages _name;
        [SerializeField] private Button _replyButton;
        [SerializeField] private Button _privateButton;
        [SerializeField] private HorizontalLayoutGroup _textContainerLayout;

        INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>> _comandsInvoker;

        readonly INotificationCommandMessage<INotificationModelMessage> _messageCommand = new NotificationCommandMessage();
        readonly INotificationCommandClose<INotificationModelMessage> _closedCommand = new NotificationCommandClose<INotificationModelMessage>();
        /// <summary>
        /// Right padding of the text row while the reply button shows. The value 140 applies when
        /// the private button shows instead, so the text width follows whichever button takes the
        /// space.
        /// </summary>
        private const int _replyPadding = 205;
        private const int _privatePadding = 140;

        GameObject IMessageNotificationView.gameObject
        {
            get { return gameObject; }
        }

        public void Init(INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>> comandsInvoker, ISharedNotificationSettings sharedSettings)
        {
            base.Init(sharedSettings);
            this._comandsInvoker = comandsInvoker;
            this._comandsInvoker.onUpdated += OnUpdated;

            // Clearing first keeps a repeated Init from stacking click handlers. Both buttons send
            // the same shared message command.
            this._replyButton.onClick.RemoveAllListeners();
            this._replyButton.onClick.AddListener(() =>
            {
                this._comandsInvoker.Execute(this._messageCommand);
            });
            this._privateButton.onClick.RemoveAllListeners();
            this._privateButton.onClick.AddListener(() =>
            {
                this._comandsInvoker.Execute(this._messageCommand);
            });
        }

        void OnUpdated(INotificationCommand<INotificationModelMessage> command, INotificationModelMessage model)
        {
            if (command is INotificationCommandMessageShow<INotificationModelMessage>)
            {
                Show(model);
            }
            else if ((command is INotificationCommandMessageHide<INotificationModelMessage>) || (command is INotificationCommandMessage<INotificationModelMessage>))
            {
                Hide();
            }
        }

        void OnDestroy()
        {
            this._comandsInvoker.onUpdated -= OnUpdated;
        }

        void Show(INotificationModelMessage model)
        {
            // isSending selects exactly one button: true shows the private button with padding
            // 140, and false shows the reply button with padding 205.
            this._replyButton.gameObject.SetActive(!model.isSending);
            this._privateButton.gameObject.SetActive(model.isSending);
            this._textContainerLayout.padding.right = model.isSending ? _privatePadding : _replyPadding;

            _name.textWithImages = model.sender.GetNameWithIcons(IconSize.Small);
            _text.textWithImages = model.message;

            // A blacklisted sender gets a reset avatar, and their photo is not loaded.
            if (model.isPlayerInBlackList)
                _avatar.Reset();
            else
                _avatar.LoadAvatar(model.sender.photo);

            base.Show();
        }

        protected override void OnClickCloseButton()
        {
            base.OnClickCloseButton();
            this._comandsInvoker.Execute(this._closedCommand);
        }
    }
}
