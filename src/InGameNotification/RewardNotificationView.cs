/*
 * Shows a reward notification built from a reward model. Init subscribes to the invoker's
 * onUpdated event, which then calls Show for a reward show command and Hide for a reward hide
 * command and ignores other commands. Closing sends a close command back through the invoker.
 * OnDestroy unsubscribes, which requires Init to have run.
 */
namespace Kiss.InGameNotification
{
    using System;
    using Kiss.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class RewardNotificationView : BaseNotificationView, IRewardNotificationView
    {
        [SerializeField] private ImageEx _icon;
        [SerializeField] private TextWithImages _text;
        [Header("Icons")]
        [SerializeField] private SpriteRef _coin;
        [SerializeField] private SpriteRef _kick;
        [SerializeField] private SpriteRef _chance;
        [SerializeField] private SpriteRef _wheel;

        INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>> _comandsInvoker;

        readonly INotificationCommandClose<INotificationModelReward> _closedCommand = new NotificationCommandClose<INotificationModelReward>();

        GameObject IRewardNotificationView.gameObject
        {
            get { return gameObject; }
        }

        public void Init(INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>> comandsInvoker, ISharedNotificationSettings sharedSettings)
        {
            base.Init(sharedSettings);
            this._comandsInvoker = comandsInvoker;
            this._comandsInvoker.onUpdated += OnUpdated;
        }

        void OnUpdated(INotificationCommand<INotificationModelReward> command, INotificationModelReward model)
        {
            if (command is INotificationCommandRewardShow<INotificationModelReward>)
            {
                Show(model);
            }
            else if (command is INotificationCommandRewardHide<INotificationModelReward>)
            {
                Hide();
            }
        }

        void OnDestroy()
        {
            this._comandsInvoker.onUpdated -= OnUpdated;
        }

        void Show(INotificationModelReward model)
        {
            string iconString = string.Empty;
            // Each known product type sets both the icon sprite and the inline token. Any other
            // type leaves the previous sprite in place and the token empty.
            switch (model.rewardType)
            {
                case ProductType.Coins:
                    _icon.sprite = _coin;
                    iconString = ":coins:";
                    break;
                case ProductType.Kick:
                    _icon.sprite = _kick;
                    iconString = ":kick:";
                    break;
                case ProductType.Chance:
                    _icon.sprite = _chance;
                    iconString = ":chance:";
                    break;
                case ProductType.WheelOfFortune:
                    _icon.sprite = _wheel;
                    iconString = ":wheel:";
                    break;
            }
            // The localized template falls back to the given English text. For 3 coins the result
            // is "You get <color=#ed0c4e><b>3</b></color>:coins: for viewing", with the count in
            // bold, colored rich text and the token placed after it.
            _text.textWithImages = LocalizationData.instance.GetString("ads_reward_popup_2", "You get {count}{product} for viewing").
                Replace("{count}", $"<color=#ed0c4e><b>{model.count.ToString()}</b></color>").
                Replace("{product}", iconString);

            base.Show();
        }

        protected override void OnClickCloseButton()
        {
            // The base close handling runs before the close command is sent to the invoker.
            base.OnClickCloseButton();
            this._comandsInvoker.Execute(this._closedCommand);
        }
    }
}
