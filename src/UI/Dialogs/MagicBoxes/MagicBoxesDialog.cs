/*
 * Shows the magic box or league pass purchase dialog and ties it to the shared magic boxes
 * controller for as long as the dialog is open. OnShow takes the box data from the parameter or
 * builds a default magic box set. It then initializes the view, sends an opening statistic, and
 * subscribes the view and the purchase handlers to controller events. OnHide removes the same
 * subscriptions using the same packFilter, so boxData must stay unchanged in between. A buy press
 * starts a purchase and marks the coins panel as changing manually. Purchase outcomes and hiding
 * then resume the controller through animationCallback.Continue, either directly or once the
 * purchase animation finishes.
 */
using System.Collections;
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs.MagicBoxes
{
    [DialogResource("MagicBoxesDlg", typeof(MagicBoxesDialogView))]
    public class MagicBoxesDialog : ADialogWithStatistics<MagicBoxesDialogView>
    {
        /// <summary>
        /// Holds the place the box was opened from, taken from MagicBoxData. It stays empty for the
        /// default dialog and is passed to opening statistics and to purchases.
        /// </summary>
        private string _statisticPlace = string.Empty;
        public MagicBoxesDialog() { }
        public MagicBoxPackData showingBoxData { get; private set; }
        public MagicBoxData boxData { get; private set; }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // ЕДИНСТВЕННОЕ назначение playerpref - определять, что пользователь посмотрел первый раз магический ящик
            // после покупки старой версии приложения
            // PS также для разграничения new бейджей на иконке пака до и после просмотра + лога
            string experimentTag = GetExperimentTag();
            // The flag is written before any data is chosen, so it is set on every show whatever
            // the packFilter.
            PlayerPrefs.SetInt(PlayerPrefsKeys.magicBoxShownFirstTime, 1);

            // Определяем, какие данные передавать в окно, и для какой базы статистики
            if (parameter is MagicBoxData) { 
                boxData = parameter as MagicBoxData;
                // Вытаскиваем место открытия коробки для статистики (см. MagicBoxData)
                _statisticPlace = boxData.place;
            } else { 
                // Обычное окно
                boxData = new MagicBoxData(MagicBoxesController.PackFilter.magicbox, _game.magicBoxesController.magicboxPacks, string.Empty, false);
            }

            // Передаем в окно
            _view.Initialize(boxData);

            _view.InitializeCustomAnimation();
            
            // Логируем открытие окна (разные типы)
            if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox && _game.magicBoxesController.magicboxPacks.Count > 0 && _game.magicBoxesController.magicboxPacks[0].pack != null) {
            	// The statistic uses the type of the first magicbox pack, so the list must be
            	// non-empty and its first pack set; otherwise no opening is logged.
            	Statistic.Send(Kiss.Statistics.LogKeys.openedMagicPackDialog, _game.magicBoxesController.magicboxPacks[0].pack.type, _statisticPlace, experimentTag);
            }
            
            else if (boxData.packFilter == MagicBoxesController.PackFilter.leaguepass) {
            	// League pass openings are logged with no pack type and with boxData.place as the
            	// place.
            	Statistic.Send(Kiss.Statistics.LogKeys.openedLeaguepassDialog
            		, (string)null
            		, boxData.place);
            }

            // Если окно обычное, то запоминаем время показа
            if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox && boxData.needUpdateTime) {
                // Only magic box dialogs whose data asks for it record a show time.
                _game.magicBoxesController.UpdateLastShowingTime();
            }

            // Подписываемся вообщем на изменения
            if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox) {
                // The view hides itself when the controller disables the kind of pack this dialog
                // shows. OnHide must remove exactly the handlers added here, chosen by the same
                // filter.
                _game.magicBoxesController.magicboxesDisabled += _view.Hide;
            }
            
            if (boxData.packFilter == MagicBoxesController.PackFilter.leaguepass) {
                _game.magicBoxesController.leaguepassDisabled += _view.Hide;
            }
            
            _game.magicBoxesController.onReset += _view.Hide;

            // Each show adds these handlers once and OnHide removes them, so shows and hides must
            // pair up.
            _game.magicBoxesController.purchaseSuccess += OnPurchaseSuccess;
            _game.magicBoxesController.purchaseFailed += OnPurchaseFailed;

            state.Complete();
            yield break;
        }

        public override void OnHide()
        {
            base.OnHide();
            
            if (CoinsPanel.currentVisible != null) {
                CoinsPanel.currentVisible.CancelManualChanging();
            }

            // Отписываемся вообщем от изменения
            if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox) {
                _game.magicBoxesController.magicboxesDisabled -= _view.Hide;
            }
            
            if (boxData.packFilter == MagicBoxesController.PackFilter.leaguepass) {
                _game.magicBoxesController.leaguepassDisabled -= _view.Hide;
            }
            
            _game.magicBoxesController.onReset -= _view.Hide;

            _game.magicBoxesController.purchaseSuccess -= OnPurchaseSuccess;
            _game.magicBoxesController.purchaseFailed -= OnPurchaseFailed;
            
            // Resumes the controller's animation callback, so whatever waits on this dialog can go
            // on even when no purchase finished.
            MagicBoxesController.instance.animationCallback.Continue();
        }

        /// <summary>
        /// Starts a purchase with the stored place, then flags the coins panel for a manual change.
        /// OnPurchaseFailed, OnPurchaseAnimationFinished or OnHide later cancel that flag.
        /// </summary>
        public void OnBuyButtonPressed(string sku)
        {
            _game.magicBoxesController.PurchasePack(sku, _statisticPlace);

            if (CoinsPanel.currentVisible != null) {
                CoinsPanel.currentVisible.WillManuallyChangeValue();
            }
        }

        public void FindShowingBoxPackData(string sku)
        {
            // Stores the controller's pack data for the SKU in showingBoxData.
            showingBoxData = _game.magicBoxesController.GetPackDataBySku(sku);
        }

        private void OnPurchaseSuccess(MagicBoxPackData purchasedBoxData) {
            // Вместо истинной очереди окон, ящики тупо убираются из очереди
            // Т.к. апгрейдить их можно не у всех пользователей, ну и вообще не солидно
            KissUI.instance.RemoveDialogFromQueue(typeof(MagicBoxesDialog));

            // With no product list there is nothing to animate, so the controller is resumed at
            // once. Otherwise OnPurchaseAnimationFinished resumes it when the view's animation
            // ends.
            if (purchasedBoxData.pack.products != null)
                _view.AnimatePurchasedProducts(purchasedBoxData.pack.products, OnPurchaseAnimationFinished);
            else {
                MagicBoxesController.instance.animationCallback.Continue();
            }
        }

        /// <summary>
        /// Cancels the pending manual coins change and calls PullBack on the coins panel, then
        /// resumes the controller.
        /// </summary>
        private void OnPurchaseFailed() {
            if (CoinsPanel.currentVisible != null) {
                CoinsPanel.currentVisible.CancelManualChanging();
                CoinsPanel.currentVisible.PullBack();
            }
            MagicBoxesController.instance.animationCallback.Continue();
        }

        /// <summary>
        /// Reads the "tag" entry of the experiment config stored under that key. The result stays
        /// empty when experiments or that experiment is missing.
        /// </summary>
        private string GetExperimentTag() {
            string result = string.Empty;

            ExperimentConfig cfg = null;

            if (GameConfig.instance.experiments != null) {
                GameConfig.instance.experiments.TryGetValue("box_popup_without_buying", out cfg);
            }

            if (cfg != null) {
                cfg.experimentData.TryGetValue("tag", out result);
            }
                
            return result;
        }

        public void OnPurchaseAnimationFinished()
        {
            // Resumes the controller first. Then, for each stat panel and the coins panel that is
            // visible, it cancels the manual change and calls PullBack.
            MagicBoxesController.instance.animationCallback.Continue();

            if (LeagueStatPanel.currentVisible != null) {
                LeagueStatPanel.currentVisible.CancelManualChanging();
                LeagueStatPanel.currentVisible.PullBack();
            }

            if (ClubLeagueStatPanel.currentVisible != null) {
                ClubLeagueStatPanel.currentVisible.CancelManualChanging();
                ClubLeagueStatPanel.currentVisible.PullBack();
            }

            if (ContestStatPanel.currentVisible != null) {
                ContestStatPanel.currentVisible.CancelManualChanging();
                ContestStatPanel.currentVisible.PullBack();
            }

            if (CoinsPanel.currentVisible != null) {
                CoinsPanel.currentVisible.CancelManualChanging();
                CoinsPanel.currentVisible.PullBack();
            }
        }

        private void OnMagicBoxDisabled() {
            _view.Hide();
        }
    }
}
