/*
 * Shows promotional dialogs for VIP and super VIP status and for the x2 clan and contest sales.
 * Each dialog model is tied to a resource name and a view type by DialogResource. The multi-dialog
 * views pick a content layout with GetContentKey, "supervip" when super VIP is enabled and
 * "default" otherwise. Content classes pass button presses to their model by casting _model, and
 * the model opens the VIP screens or starts a purchase. The purchase dialog keeps a success
 * callback between PurchasePack and the task's completion, and the x2 dialogs add a timer handler
 * on show and remove it on hide.
 */
using Facebook.Unity;
using Kiss.Audio;
using Kiss.Config;
using Kiss.IAP;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.UI.Vip;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("VipKissDlg", typeof(VipKissDialogView))]    
    public class VipKissDialog : AMultiDialogWithStatistics<VipKissDialogView>
    {
        /// <summary>
        /// Threshold for CheckDlg: a profile with 2 kisses does not get the dialog, one with 3
        /// does.
        /// </summary>
        const int _minKissesForShow = 3;
        /// <summary>
        /// Seconds that ShowVipKissDialogWithDelay waits before asking UIManager for the dialog.
        /// </summary>
        const float _showingDelay = 5f;

        public VipKissDialog()
        {
        }

        /// <summary>
        /// Decides whether to schedule the kiss promo, reading only player stats and one
        /// PlayerPrefs flag.
        /// </summary>
        public static void CheckDlg()
        {
            // Every condition must hold: the player is neither VIP nor super VIP, the profile is
            // null or has at least _minKissesForShow kisses, and the dont-show flag is not 1. A
            // null profile passes the kiss test.
            if (!PlayerStats.readOnly.isVip && !PlayerStats.readOnly.isSuperVip && (PlayerStats.readOnly.profile == null || PlayerStats.readOnly.profile.kissesCount >= _minKissesForShow) && PlayerPrefs.GetInt(PlayerPrefsKeys.vipKissDontShow, 0) != 1)
            {
                // CheckDlg is static and has no dialog instance, so the delayed show runs on
                // CoroutinesHost.
                CoroutinesHost.StartCoroutine(ShowVipKissDialogWithDelay());
            }
        }

        /// <summary>
        /// Opens the super VIP screen when GameConfig enables it, and the plain VIP screen
        /// otherwise. It logs the click with source "fromFeaturePromo" and "kiss", lets the loading
        /// screen run the show task, then hides this dialog. Both the content and the view buttons
        /// end up here.
        /// </summary>
        public void GetVip()
        {
            if (GameConfig.instance.superVipEnabled)
            {
                Statistic.Send(LogKeys.superVipScreenClick, string.Empty, "fromFeaturePromo", "kiss");
                var gotoVipScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<SuperVipScreen>);
                // The second argument is true only when the target screen is not already cached.
                LoadingScreen.instance.Show(gotoVipScreenTask, !UIManager.instance.IsScreenCached<SuperVipScreen>(), false);
            }
            else
            {
                Statistic.Send(LogKeys.vipScreenClick, string.Empty, "fromFeaturePromo", "kiss");
                var gotoVipScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<VipScreen>);
                LoadingScreen.instance.Show(gotoVipScreenTask, !UIManager.instance.IsScreenCached<VipScreen>(), false);
            }
            
            // Hides the view after the screen task has been handed to the loading screen.
            _view.Hide();
        }

        /// <summary>
        /// Runs after the base show. It marks the promo as seen locally and reports the kisses
        /// popup to the backend.
        /// </summary>
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return base.OnShow(state, parameter);

            // This is the flag CheckDlg reads, so once the dialog has been shown, later CheckDlg
            // calls schedule nothing.
            PlayerPrefs.SetInt(PlayerPrefsKeys.vipKissDontShow, 1);
            var request = new ShownPopupSaveRequest
            {
                popup = PopupType.kisses
            };
            // Nothing is done with the call's result here, so the dialog neither waits for nor
            // reacts to the server reply.
            _game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, JObject>(request);
        }

        /// <summary>
        /// The conditions are not checked again after the 5-second wait. The dialog is shown even
        /// if the player's status changed meanwhile.
        /// </summary>
        static IEnumerator ShowVipKissDialogWithDelay()
        {
            yield return new WaitForSeconds(_showingDelay);
            UIManager.instance.ShowDialog<VipKissDialog>();
        }
    }

    /// <summary>
    /// Carries no data. The kiss view returns null from GetContentParams in any case.
    /// </summary>
    public class VipKissDialogContentParams : ADialogContentParams
    {
        public VipKissDialogContentParams():
            base()
        {
        }
    }

    public class VipKissDialogContent : ADialogContent
    {
        public VipKissDialogContent() : base()
        {
        }

        /// <summary>
        /// The kiss content needs no setup, so this body is empty.
        /// </summary>
        public override void Initialize<T>(T content)
        {
        }

        /// <summary>
        /// GetVip already hides the dialog view, and this then hides the content as well.
        /// </summary>
        public void OnGetVipPressed()
        {
            var vipKissDialog = _model as VipKissDialog;
            vipKissDialog.GetVip();

            Hide();
        }
    }

    public class VipKissDialogView : AnimatedAppearMultiDialogView<VipKissDialog>
    {
        public VipKissDialogView() : base() { }

        /// <summary>
        /// Chooses the content layout from the same flag GetVip uses to pick the target screen.
        /// </summary>
        public override string GetContentKey()
        {
            return GameConfig.instance.superVipEnabled ? "supervip" : "default";
        }

        protected override ADialogContentParams GetContentParams()
        {
            return null;
        }

        /// <summary>
        /// Handler on the view itself, for a button outside the content. It goes through the same
        /// GetVip path.
        /// </summary>
        public void OnGetVipPressed()
        {
            _model.GetVip();
        }
    }

    [DialogResource("VipPromoDlg", typeof(VipPromoDialogView))]
    public class VipPromoDialog : AMultiDialogWithStatistics<VipPromoDialogView>
    {
        /// <summary>
        /// Set by PurchasePack and called by OnSuccessPurchasePack. There is only one slot, so a
        /// newer PurchasePack replaces the earlier callback.
        /// </summary>
        Action _onSuccess;
        /// <summary>
        /// Purchase source given as the show parameter. It is read only when super VIP is enabled.
        /// </summary>
        string _source;

        public VipPromoDialog() : base() { }

        /// <summary>
        /// A parameter that is not a string, or an empty string, leaves _source unchanged. The
        /// backend is told whether the super VIP or the VIP popup was shown.
        /// </summary>
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return base.OnShow(state, parameter);

            var extSource = parameter as string;

            if (!string.IsNullOrEmpty(extSource))
            {
                _source = extSource;
            }
 
            var request = new ShownPopupSaveRequest
            {
                popup = GameConfig.instance.superVipEnabled ? PopupType.superVip : PopupType.vip
            };

            _game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, JObject>(request);
        }

        /// <summary>
        /// Builds the purchase arguments from the config flag. With super VIP on, subPurpose is
        /// "super_vip" and source is _source, or "fromPromoPopup" when _source is empty. With super
        /// VIP off, subPurpose is "vip" and source stays empty. For example, shown with parameter
        /// "shop", source is "shop"; shown with no parameter, it is "fromPromoPopup".
        /// </summary>
        public void PurchasePack(string skuId, Action onSuccess, Action<string> onFailed)
        {
            var isSuperVip = GameConfig.instance.superVipEnabled;
            var subPurpose = isSuperVip ? "super_vip" : "vip";
            var source = string.Empty;

            if (isSuperVip)
            {
                source = string.IsNullOrEmpty(_source) ? "fromPromoPopup" : _source;
            }

            // Stored before the task starts, so the completion handler can find it even if the
            // task finishes at once.
            _onSuccess = onSuccess;

            var purchasePackTask = new FunctionalTaskWith3Parameters<string, string, string>(MobilePayments.instance.PurchasePack, skuId, subPurpose, source);
            // Success goes through OnSuccessPurchasePack, which runs the caller's callback and
            // closes the dialog. A failure goes straight to the caller's onFailed and leaves the
            // dialog open.
            purchasePackTask.onCompleted += OnSuccessPurchasePack;
            purchasePackTask.onFailed += onFailed;
            purchasePackTask.Start();
        }

        /// <summary>
        /// Handles task completion. The caller's callback runs before the view hides, and a null
        /// callback is skipped.
        /// </summary>
        void OnSuccessPurchasePack()
        {
            if (_onSuccess != null)
            {
                _onSuccess();
            }

            _view.Hide();
        }
    }

    public class VipPromoDialogContentParams : ADialogContentParams
    {
        public VipPromoDialogContentParams() : base() { }
    }

    public class VipPromoDialogContent : ADialogContent
    {
        /// <summary>
        /// Pack widgets filled in order by LoadPacks. The list must hold at least as many entries
        /// as the payments service returns packs.
        /// </summary>
        [SerializeField]
        List<VipPack> _packs;
        /// <summary>
        /// Spinner that shows while LoadPacks runs.
        /// </summary>
        [SerializeField]
        LoadingSpinner _spinner;

        //for super vip
        [SerializeField]
        Text _amountText;
        [SerializeField]
        GameObject _helpBtn;
        [SerializeField]
        Common.PopupWithText _hint;
        /// <summary>
        /// With _successText, this panel is optional. If either is null, Initialize skips all super
        /// VIP setup.
        /// </summary>
        [SerializeField]
        GameObject _successPanel;
        [SerializeField]
        TextWithImages _successText;
        [SerializeField]
        TextWithImages _descText;
        [SerializeField]
        SuperVipReward[] _superVipRewards;
        [SerializeField]
        GameObject _reward;
        [SerializeField]
        GameObject _rewardsScroll;

        /// <summary>
        /// Number of pack widgets filled by the last LoadPacks. It is reset to 0 before each fill.
        /// </summary>
        int _packsAmount;

        public VipPromoDialogContent() : base()
        {
        }

        /// <summary>
        /// Starts pack loading under the spinner in every case. It then does the super VIP setup
        /// only when both success widgets exist and super VIP is enabled.
        /// </summary>
        public override void Initialize<T>(T content)
        {
            var promoDlgParams = content as VipPromoDialogContentParams;

            _spinner.ShowImmediate(new FunctionalTask(LoadPacks));

            if (_successPanel == null || _successText == null || !GameConfig.instance.superVipEnabled)
            {
                return;
            }

            // Reward widgets and the success panel appear only when a super VIP config exists and
            // the player is not yet super VIP. Otherwise the panel is hidden.
            if (GameConfig.instance.superVipConfig != null && !PlayerStats.readOnly.isSuperVip)
            {
                InitializedSuperVip();
                _successPanel.SetActive(true);
                // Fills {percent} from the config. With successPercent 30 the fallback reads "by
                // <b>30% more </b>".
                _successText.textWithImages = LocalizationData.instance.GetString("unity_super_vip_success", "Players with diamond status win the league by <b>{percent}% more </b>")
                .Replace("{percent}", GameConfig.instance.superVipConfig.successPercent.ToString());
            }
            else
            {
                _successPanel.SetActive(false);
            }
        }

        /// <summary>
        /// With "svip" it shows one reward whose amount is the count of the first product of the
        /// first variant. With "svip_coins" it shows the scroll and gives each SuperVipReward the
        /// variant at the same index, so rewardsVariants needs at least _superVipRewards.Length
        /// entries. Any other type leaves both objects as they are.
        /// </summary>
        private void InitializedSuperVip()
        {
            switch (GameConfig.instance.superVipConfig.experimentType)
            {
                case "svip":
                    _reward.SetActive(true);
                    _rewardsScroll.SetActive(false);
                    if (_amountText != null)
                    {
                        _amountText.text = GameConfig.instance.superVipConfig.rewardsVariants[0].rewards.products[0].count.ToString();
                    }
                    break;
                case "svip_coins":
                    _reward.SetActive(false);
                    _rewardsScroll.SetActive(true);
                    for (var i = 0; i < _superVipRewards.Length; i++)
                    {
                        _superVipRewards[i].Initialize(GameConfig.instance.superVipConfig.rewardsVariants[i]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits for the payments service, then fills the widgets with super VIP or VIP packs, as
        /// the config flag selects.
        /// </summary>
        IEnumerator LoadPacks(ProgressState state)
        {
            float waitTimer = 0f;
            // Checks every 0.5 seconds. After ten waits waitTimer reaches exactly 5.0 and the loop
            // stops.
            while (!MobilePayments.instance.isInitialized && waitTimer < 5f)
            {
                yield return new WaitForSeconds(0.5f);
                waitTimer += 0.5f;
            }

            // If payments are still not ready after about five seconds, the content hides and the
            // coroutine ends here.
            if (!MobilePayments.instance.isInitialized)
            {
                Hide();
                yield break;
            }

            var isSuperVip = GameConfig.instance.superVipEnabled;
            var packs = isSuperVip ? MobilePayments.instance.GetSuperVipPacksData() : MobilePayments.instance.GetVipPacksData();

            // An empty pack set hides the content instead of showing empty widgets.
            if (packs == null || packs.ToList().Count == 0)
            {
                Hide();
            }
            else
            {
                _packsAmount = 0;
                foreach (var pack in packs)
                {
                    _packs[_packsAmount].Initialize(pack);
                    // Each widget's buy action is routed to OnPurchasePackPressed, so every
                    // purchase goes through the dialog model.
                    _packs[_packsAmount].buyPack = OnPurchasePackPressed;
                    _packsAmount++;
                }
            }

            // Reached both after hiding for an empty result and after filling the widgets.
            state.Complete();
        }

        /// <summary>
        /// Called by a pack widget. It forwards the sku and the widget's callbacks to
        /// VipPromoDialog.PurchasePack.
        /// </summary>
        void OnPurchasePackPressed(string sku, Action onSucceed, Action<string> onFailed)
        {
            var dialog = _model as VipPromoDialog;
            // If the model is some other dialog, it logs an error and the purchase is dropped.
            if (dialog == null)
            {
                Debug.LogError("VipPromoDialogContent:_model is not VipPromoDialog");
                return;
            }
            dialog.PurchasePack(sku, onSucceed, onFailed);
        }

        /// <summary>
        /// Shows the localized points tooltip, with an English fallback, at the pressed element's
        /// screen rectangle.
        /// </summary>
        public void PressHelpHearts(RectTransform rect)
        {
            string hint = LocalizationData.instance.GetString("unity_super_vip_tooltip", "Earn <b>4 times more points</b> \nPoints are awarded only for the days you entered.");
            var screenRect = rect.GetScreenRect();

            _hint.Show(screenRect, hint, true);
        }

        /// <summary>
        /// Same as PressHelpHearts, but with the coins tooltip text.
        /// </summary>
        public void PressHelpCoins(RectTransform rect)
        {
            string hint = LocalizationData.instance.GetString("unity_super_vip_tooltip_coins", "Earn <b>4 times more coins</b> \nCoins are awarded only for the days you entered.");
            var screenRect = rect.GetScreenRect();

            _hint.Show(screenRect, hint, true);
        }
    }

    public class VipPromoDialogView : AnimatedAppearMultiDialogView<VipPromoDialog>
    {
        public VipPromoDialogView() : base()
        {
        }
        
        public override string GetContentKey()
        {
            return GameConfig.instance.superVipEnabled ? "supervip" : "default";
        }

        protected override ADialogContentParams GetContentParams()
        {
            return null;
        }

        /// <summary>
        /// Opens the URL from GameConfig.vipSubscriptionsUrl in an in-game web view.
        /// </summary>
        public void OnHelpPressed()
        {
            KissUI.instance.ShowWebView(GameConfig.instance.vipSubscriptionsUrl);
        }
    }

    [DialogResource("VipSalePointGiftDlg", typeof(VipSalePointGiftDialogView))]
    public class VipSalePointGiftDialog : AMultiDialogWithStatistics<VipSalePointGiftDialogView>
    {
        public VipSalePointGiftDialog() : base()
        {
        }

        /// <summary>
        /// Like GetVip in the kiss dialog, but it logs "fromPoints" and "gifts" and passes
        /// "fromGiftLockedPopup" to the super VIP screen. It always passes true to the loading
        /// screen, without checking the cache, and it does not hide this dialog itself.
        /// </summary>
        public void GoToVipScreen()
        {
            if (GameConfig.instance.superVipEnabled)
            {
                Statistic.Send(LogKeys.superVipScreenClick, "", "fromPoints", "gifts");
                var gotoVipScreenTask = new FunctionalTaskWithParameter<string>(UIManager.instance.ShowScreenAsync<SuperVipScreen>, "fromGiftLockedPopup");
                LoadingScreen.instance.Show(gotoVipScreenTask, true, false);
            }
            else
            {
                Statistic.Send(LogKeys.vipScreenClick, "", "fromPoints", "gifts");
                var gotoVipScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<VipScreen>);
                LoadingScreen.instance.Show(gotoVipScreenTask, true, false);
            }
        }
    }

    public class VipSalePointGiftDialogContentParams : ADialogContentParams
    {
        public VipSalePointGiftDialogContentParams()
        {
        }
    }

    public class VipSalePointGiftDialogContent : ADialogContent
    {

        [SerializeField]
        Common.PopupWithText _hint;
        [SerializeField]
        Text _amountText;

        [SerializeField]
        SuperVipReward[] _superVipRewards;
        [SerializeField]
        GameObject _reward;
        [SerializeField]
        GameObject _rewardsScroll;


        public VipSalePointGiftDialogContent() : base()
        {
        }

        /// <summary>
        /// Unlike the promo content, this checks only that a super VIP config exists, not the
        /// superVipEnabled flag.
        /// </summary>
        public override void Initialize<T>(T content)
        {
            if (GameConfig.instance.superVipConfig != null)
            {
                InitializedSuperVip();
            }
        }

        /// <summary>
        /// Same rules as the promo content: "svip" shows the first product count, "svip_coins"
        /// pairs rewards with variants by index, and other types change nothing.
        /// </summary>
        private void InitializedSuperVip()
        {
            switch (GameConfig.instance.superVipConfig.experimentType)
            {
                case "svip":
                    _reward.SetActive(true);
                    _rewardsScroll.SetActive(false);
                    if (_amountText != null)
                    {
                        _amountText.text = GameConfig.instance.superVipConfig.rewardsVariants[0].rewards.products[0].count.ToString();
                    }
                    break;
                case "svip_coins":
                    _reward.SetActive(false);
                    _rewardsScroll.SetActive(true);
                    for (var i = 0; i < _superVipRewards.Length; i++)
                    {
                        _superVipRewards[i].Initialize(GameConfig.instance.superVipConfig.rewardsVariants[i]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the VIP screen through the model, then hides the content.
        /// </summary>
        public void OnGetVipPressed()
        {
            var vipSalePointGiftDlg = _model as VipSalePointGiftDialog;
            vipSalePointGiftDlg.GoToVipScreen();

            Hide();
        }


        /// <summary>
        /// Localized points tooltip placed at the pressed element's screen rectangle.
        /// </summary>
        public void PressHelpHearts(RectTransform rect)
        {
            string hint = LocalizationData.instance.GetString("unity_super_vip_tooltip", "Earn <b>4 times more points</b> \nPoints are awarded only for the days you entered.");
            var screenRect = rect.GetScreenRect();

            _hint.Show(screenRect, hint, true);
        }

        /// <summary>
        /// Localized coins tooltip placed the same way.
        /// </summary>
        public void PressHelpCoins(RectTransform rect)
        {
            string hint = LocalizationData.instance.GetString("unity_super_vip_tooltip_coins", "Earn <b>4 times more coins</b> \nCoins are awarded only for the days you entered.");
            var screenRect = rect.GetScreenRect();

            _hint.Show(screenRect, hint, true);
        }
    }

    public class VipSalePointGiftDialogView : AnimatedAppearMultiDialogView<VipSalePointGiftDialog>
    {
        public VipSalePointGiftDialogView() : base()
        {
        }
        
        public override string GetContentKey()
        {
            return GameConfig.instance.superVipEnabled ? "supervip" : "default";
        }

        protected override ADialogContentParams GetContentParams()
        {
            return null;
        }
    }

    [DialogResource("VipSalePointGuestDlg", typeof(VipSalePointGuestDialogView))]
    public class VipSalePointGuestDialog : AMultiDialogWithStatistics<VipSalePointGuestDialogView>
    {

        public VipSalePointGuestDialog() : base()
        {
        }

        /// <summary>
        /// Matches the gift dialog's flow, but logs "guests" and passes "fromGuestLockedPopup" to
        /// the super VIP screen.
        /// </summary>
        public void GoToVipScreen()
        {
            if (GameConfig.instance.superVipEnabled)
            {
                Statistic.Send(LogKeys.superVipScreenClick, "", "fromPoints", "guests");
                var gotoVipScreenTask = new FunctionalTaskWithParameter<string>(UIManager.instance.ShowScreenAsync<SuperVipScreen>, "fromGuestLockedPopup");
                LoadingScreen.instance.Show(gotoVipScreenTask, true, false);
            }
            else
            {
                Statistic.Send(LogKeys.vipScreenClick, "", "fromPoints", "guests");
                var gotoVipScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<VipScreen>);
                LoadingScreen.instance.Show(gotoVipScreenTask, true, false);
            }
           
        }
    }

    public class VipSalePointGuestContentParams : ADialogContentParams
    {
        public VipSalePointGuestContentParams()
        {
        }
    }

    public class VipSalePointGuestDialogContent : ADialogContent
    {
        [SerializeField]
        Common.PopupWithText _hint;
        [SerializeField]
        Text _amountText;

        [SerializeField]
        SuperVipReward[] _superVipRewards;
        [SerializeField]
        GameObject _reward;
        [SerializeField]
        GameObject _rewardsScroll;


        public VipSalePointGuestDialogContent() : base()
        {
        }

        /// <summary>
        /// Runs the reward setup only when a super VIP config exists.
        /// </summary>
        public override void Initialize<T>(T content)
        {
            if (GameConfig.instance.superVipConfig != null)
            {
                InitializedSuperVip();
            }
        }

        /// <summary>
        /// Reward layout rules shared with the promo and gift contents.
        /// </summary>
        private void InitializedSuperVip()
        {
            switch (GameConfig.instance.superVipConfig.experimentType)
            {
                case "svip":
                    _reward.SetActive(true);
                    _rewardsScroll.SetActive(false);
                    if (_amountText != null)
                    {
                        _amountText.text = GameConfig.instance.superVipConfig.rewardsVariants[0].rewards.products[0].count.ToString();
                    }
                    break;
                case "svip_coins":
                    _reward.SetActive(false);
                    _rewardsScroll.SetActive(true);
                    for (var i = 0; i < _superVipRewards.Length; i++)
                    {
                        _superVipRewards[i].Initialize(GameConfig.instance.superVipConfig.rewardsVariants[i]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the VIP screen through the model, then hides the content.
        /// </summary>
        public void OnGetVipPressed()
        {
            var vipSalePointGuestDlg = _model as VipSalePointGuestDialog;
            vipSalePointGuestDlg.GoToVipScreen();

            Hide();
        }

        /// <summary>
        /// Localized points tooltip placed at the pressed element's screen rectangle.
        /// </summary>
        public void PressHelpHearts(RectTransform rect)
        {
            string hint = LocalizationData.instance.GetString("unity_super_vip_tooltip", "Earn <b>4 times more points</b> \nPoints are awarded only for the days you entered.");
            var screenRect = rect.GetScreenRect();

            _hint.Show(screenRect, hint, true);
        }

        /// <summary>
        /// Localized coins tooltip placed the same way.
        /// </summary>
        public void PressHelpCoins(RectTransform rect)
        {
            string hint = LocalizationData.instance.GetString("unity_super_vip_tooltip_coins", "Earn <b>4 times more coins</b> \nCoins are awarded only for the days you entered.");
            var screenRect = rect.GetScreenRect();

            _hint.Show(screenRect, hint, true);
        }
    }

    public class VipSalePointGuestDialogView : AnimatedAppearMultiDialogView<VipSalePointGuestDialog>
    {
        public VipSalePointGuestDialogView() : base()
        {
        }

        /// <summary>
        /// Gives the same key as the other VIP views, written as an if statement.
        /// </summary>
        public override string GetContentKey()
        {
            if (GameConfig.instance.superVipEnabled)
            {
                return "supervip";
            }
            return "default";
        }

        protected override ADialogContentParams GetContentParams()
        {
            return null;
        }

        /// <summary>
        /// View-level button. It opens the VIP screen, then hides the whole view.
        /// </summary>
        public void OnGetVipPressed()
        {
            _model.GoToVipScreen();

            Hide();
        }
    }

    [DialogResource("SalesX2ClanDlg", typeof(X2ClanDialogView))]
    public class X2ClanDialog : ADialogWithStatistics<X2ClanDialogView>
    {

        public X2ClanDialog() : base()
        {
        }

        /// <summary>
        /// The view is filled and the timer handler attached before the base show runs. The finish
        /// time from the sales config is cast to long and converted by DateUtils.
        /// </summary>
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            _view.Initialize(DateUtils.ConvertToDateTime((long)GameConfig.instance.sales.clanLeagueX2FinishTime));
            // Paired with the removal in OnHide, so a dialog shown again does not attach
            // OnTimerEnd a second time.
            _view.timer.onTimerEnded += OnTimerEnd;

            Statistic.Send(LogKeys.saleX2ClansDialogOpened);

            // The base show runs inside state.SafeContinue after the view setup and the statistic
            // are done.
            yield return state.SafeContinue(base.OnShow(state, parameter));
        }

        public override void OnHide()
        {
            base.OnHide();

            _view.timer.onTimerEnded -= OnTimerEnd;
        }

        /// <summary>
        /// Opens the bank if BankDialog.CanShow allows it, and otherwise the dialog for
        /// uninitialized purchases. This dialog then closes either way.
        /// </summary>
        public void OnReceiveBtnPressed()
        {
            if (BankDialog.CanShow())
            {
                _game.uiManager.ShowDialog<BankDialog>();
            }
            else
            {
                _game.uiManager.ShowDialog<IapsNotInitializedDialog>();
            }

            _view.Hide();
        }

        /// <summary>
        /// Closes the dialog when the sale timer runs out.
        /// </summary>
        void OnTimerEnd()
        {
            _view.Hide();
        }
    }

    public class X2ClanDialogView : AnimatedAppearDialogView<X2ClanDialog>
    {
        [SerializeField]
        Text _title;
        [SerializeField]
        Text _actTitle;
        [SerializeField]
        Text _description;
        [SerializeField]
        Timer _timer;

        /// <summary>
        /// Exposed so the model can add and remove its handler on the timer's end event.
        /// </summary>
        public Timer timer
        {
            get
            {
                return _timer;
            }
        }

        public X2ClanDialogView() : base()
        {
        }

        /// <summary>
        /// Fills the texts, replacing {coefficient} with "2" in each localized string, and sets the
        /// timer's end time.
        /// </summary>
        public void Initialize(DateTime timeEnd)
        {
            _title.text = LocalizationData.instance.GetString("unity_clan_x2_promo_title", "Twice as many clan points").Replace("{coefficient}", "2");
            _actTitle.text = LocalizationData.instance.GetString("unity_clan_x2_promo_ribbon", "Action x2 for clan points").Replace("{coefficient}", "2");
            _description.text = LocalizationData.instance.GetString("unity_clan_x2_promo_description", "Now you get x2 clan points. But hurry, the time of the offer is limited!").Replace("{coefficient}", "2");

            _timer.endTime = timeEnd;
        }

        public void OnReceiveBtnPressed()
        {
            _model.OnReceiveBtnPressed();
        }
    }

    [DialogResource("SalesX2ContestDlg", typeof(X2ContestDialogView))]
    public class X2ContestDialog : ADialogWithStatistics<X2ContestDialogView>
    {

        public X2ContestDialog() : base()
        {
        }

        /// <summary>
        /// Mirrors the clan dialog's show order, but uses the contest finish time and the contest
        /// statistic key.
        /// </summary>
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            _view.Initialize(DateUtils.ConvertToDateTime((long)GameConfig.instance.sales.contestX2FinishTime));
            _view.timer.onTimerEnded += OnTimerEnd;

            Statistic.Send(LogKeys.saleX2ContestDialogOpened);

            yield return state.SafeContinue(base.OnShow(state, parameter));
        }

        public override void OnHide()
        {
            base.OnHide();

            // Removes the handler added in OnShow.
            _view.timer.onTimerEnded -= OnTimerEnd;
        }

        /// <summary>
        /// Same routing as the clan dialog: bank if possible, otherwise the uninitialized purchases
        /// dialog, then hide.
        /// </summary>
        public void OnReceiveBtnPressed()
        {
            if (BankDialog.CanShow())
            {
                _game.uiManager.ShowDialog<BankDialog>();
            }
            else
            {
                _game.uiManager.ShowDialog<IapsNotInitializedDialog>();
            }

            _view.Hide();
        }

        void OnTimerEnd()
        {
            _view.Hide();
        }
    }

    public class X2ContestDialogView : AnimatedAppearDialogView<X2ContestDialog>
    {
        [SerializeField]
        Text _title;
        [SerializeField]
        Text _actTitle;
        [SerializeField]
        Text _description;
        [SerializeField]
        Timer _timer;

        public Timer timer
        {
            get
            {
                return _timer;
            }
        }

        public X2ContestDialogView() : base()
        {
        }

        /// <summary>
        /// Same as the clan view, except the description also fills {name} from the current
        /// contest.
        /// </summary>
        public void Initialize(DateTime timeEnd)
        {
            _title.text = LocalizationData.instance.GetString("unity_event_x2_promo_title", "Twice as many contest points").Replace("{coefficient}", "2");
            _actTitle.text = LocalizationData.instance.GetString("unity_event_x2_promo_ribbon", "Action x2 for contest").Replace("{coefficient}", "2");

            // When there are no contest stats or no contest, _description is not set and keeps its
            // previous text.
            if (PlayerStats.readOnly.contestStats != null && PlayerStats.readOnly.contestStats.contest != null)
            {
                _description.text = LocalizationData.instance.GetString("unity_event_x2_promo_description", "Now you get x2 contest points. Use action, collect contest points and get a reward unique frames, hats and name decoration")
                        .Replace("{coefficient}", "2").Replace("{name}", PlayerStats.readOnly.contestStats.contest.name);
            }

            _timer.endTime = timeEnd;
        }

        public void OnReceiveBtnPressed()
        {
            _model.OnReceiveBtnPressed();
        }
    }
}
