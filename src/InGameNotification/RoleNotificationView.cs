/*
 * Shows a role notification with text, a role image and an optional action league button. Init
 * subscribes to the invoker's onUpdated event, which calls Show for a role show command and Hide
 * for a role hide command. It also wires the button to send the role command through the same
 * invoker.
 */
namespace Kiss.InGameNotification
{
    using Kiss.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class RoleNotificationView : BaseNotificationView, IRoleNotificationView
    {
        [SerializeField] private TextWithImages _roleText;
        [SerializeField] private ImageEx _roleImg;
        [SerializeField] private Button _actionLeagueButton;
        [SerializeField] private GameObject _buttonContainer;

        INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>> _comandsInvoker;

        readonly INotificationCommandRole<INotificationModelRole> _roleCommand = new NotificationCommandRole();
        readonly INotificationCommandClose<INotificationModelRole> _closedCommand = new NotificationCommandClose<INotificationModelRole>();

        GameObject IRoleNotificationView.gameObject
        {
            get { return gameObject; }
        }

        public void Init(INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>> comandsInvoker, ISharedNotificationSettings sharedSettings)
        {
            base.Init(sharedSettings);
            this._comandsInvoker = comandsInvoker;
            this._comandsInvoker.onUpdated += OnUpdated;
            // Listeners are cleared first so a repeated Init does not add a second handler.
            // Sending the role command does not hide this view by itself; only a role hide command
            // arriving through onUpdated does.
            this._actionLeagueButton.onClick.RemoveAllListeners();
            this._actionLeagueButton.onClick.AddListener(() =>
            {
                this._comandsInvoker.Execute(this._roleCommand);
            });
        }

        void OnDestroy()
        {
            this._comandsInvoker.onUpdated -= OnUpdated;
        }

        void OnUpdated(INotificationCommand<INotificationModelRole> command, INotificationModelRole model)
        {
            if (command is INotificationCommandRoleShow<INotificationModelRole>)
            {
                Show(model);
            }
            else if (command is INotificationCommandRoleHide<INotificationModelRole>)
            {
                Hide();
            }
        }

        void Show(INotificationModelRole model)
        {
            _roleText.textWithImages = model.message;
            // Only the sprite is taken from the model's image, so the view keeps its own image
            // component.
            _roleImg.sprite = model.roleImg.sprite;
            // The whole button container is toggled, not just the button.
            _buttonContainer.SetActive(model.isActionLeagueButtonVisible);

            base.Show();
        }

        protected override void OnClickCloseButton()
        {
            base.OnClickCloseButton();
            this._comandsInvoker.Execute(this._closedCommand);
        }
    }
}
