/*
 * Shows a plain text notification. Init subscribes to the invoker's onUpdated event. After that, a
 * text show command copies the model message into the label and shows the view, a text hide
 * command hides it, and other commands are ignored.
 */
namespace Kiss.InGameNotification
{
    using UnityEngine;

    public class TextNotificationView : BaseNotificationView, ITextNotificationView
    {
        [SerializeField] private TextWithImages _text;

        INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>> _comandsInvoker;
        readonly INotificationCommandClose<INotificationModelText> _closedCommand = new NotificationCommandClose<INotificationModelText>();

        GameObject ITextNotificationView.gameObject
        {
            get { return gameObject; }
        }

        public void Init(INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>> comandsInvoker, ISharedNotificationSettings sharedSettings)
        {
            base.Init(sharedSettings);
            this._comandsInvoker = comandsInvoker;
            this._comandsInvoker.onUpdated += OnUpdated;
        }

        /// <summary>
        /// Assumes Init has run. It removes the one handler that Init added.
        /// </summary>
        void OnDestroy()
        {
            this._comandsInvoker.onUpdated -= OnUpdated;
        }

        void OnUpdated(INotificationCommand<INotificationModelText> command, INotificationModelText model)
        {
            if (command is INotificationCommandTextShow<INotificationModelText>)
            {
                Show(model);
            }
            else if (command is INotificationCommandTextHide<INotificationModelText>)
            {
                Hide();
            }
        }

        void Show(INotificationModelText model)
        {
            _text.textWithImages = model.message;

            base.Show();
        }

        protected override void OnClickCloseButton()
        {
            // Closing runs the base close handling first, then reports the close to the invoker as
            // a close command.
            base.OnClickCloseButton();
            this._comandsInvoker.Execute(this._closedCommand);
        }
    }
}
