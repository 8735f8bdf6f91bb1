/*
 * View-model for the wheel screen: it connects the wheel view to the player's stats and the
 * backend. Buying spins is applied locally at once and undone if the purchase request fails. A
 * spin spends one spin locally, asks the server for the prize and reverts on failure; otherwise it
 * grants the prize and reports the sector index to the view. The free-spin request brings the
 * local spin count and the free-spin timer in line with the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Network;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.WheelOfFortune
{
    [ScreenResource("WheelOfFortuneScreen", typeof(WheelOfFortuneScreenView))]
    public class WheelOfFortuneScreen : AScreenViewModel<WheelOfFortuneScreenView>
    {
        public override bool canGoBack
        {
            get { return true; }
        }
        public override bool destroyingOnHide
        {
            get { return true; }
        }

        /// <summary>
        /// Passes the notification controller to the view and finishes at once; there is nothing to
        /// load.
        /// </summary>
        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            _view.Initialize(_game.inGameNotificationController);

            state.Complete();

            yield break;
        }

        /// <summary>
        /// Opens the bank dialog when it can be shown; otherwise it opens the dialog saying
        /// purchases are not initialised.
        /// </summary>
        public void GoToCoinsShop(string fromPlace)
        {
            if (BankDialog.CanShow())
            {
                _game.uiManager.ShowDialog<BankDialog>(fromPlace);
            }
            else
            {
                _game.uiManager.ShowDialog<IapsNotInitializedDialog>(null);
            }
        }

        public void GoPrevScreen()
        {
            FunctionalTask task = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            // The second argument is true when the previous screen is not cached.
            LoadingScreen.instance.Show(task, !UIManager.instance.IsPreviousScreenCached(1), false);
        }

        /// <summary>
        /// Returns false only for lack of money. True means the purchase was applied locally and
        /// the request started, not that the server accepted it.
        /// </summary>
        public bool BuySpins(int amount, int cost)
        {
            if (_game.playerStats.money < (ulong) cost)
            {
                // Example: cost 100 with 30 coins gives a shortfall of 70.
                ulong lacking = (ulong) cost - _game.playerStats.money;
                KissUI.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyWheelSpins, lacking);
                return false;
            }

            _view.OnItemsBought(amount);
            RevertAction revert = _game.playerStats.AddProduct(ProductType.WheelOfFortune, (ulong)amount);
            _game.playerStats.money.local -= (ulong) cost;
            // Chains the money refund onto the product revert, so a failed request undoes both.
            revert += new RevertAction(() =>
            {
                _game.playerStats.money.local += (ulong) cost;
            });
            FunctionalTaskWithParameter<int> buyProductTask = new
                FunctionalTaskWithParameter<int>(BuySpinsRequest, amount);
            buyProductTask.onFailed += error =>
            {
                revert.ApplyRevert();
            };
            buyProductTask.Start();

            return true;
        }

        public IEnumerator SpinWheel(ProgressState state)
        {
            RevertAction revert = new RevertAction();

            // The spin is spent locally before the request; revert restores it on the failure
            // paths below.
            if (_game.playerStats.SubstractProduct(ProductType.WheelOfFortune, 1, out revert) == false)
            {
                state.error = "not enough wheel spin products";
                yield break;
            }
            
            _view.OnSpinStarted();

            var requestState = state.SeparateSubProgressWithResult<RotateWheelResponse>(1);

            RotateWheelRequest parameters = new RotateWheelRequest();
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<RotateWheelRequest, RotateWheelResponse>(requestState, parameters));
            
            if (requestState.isFailed)
            {
                revert.ApplyRevert();

                state.error = "Failed request: "+requestState.error;
                _view.OnSpinResultReceived(false, -1);
                yield break;
            }

            if (requestState.result.result == false)
            {
                revert.ApplyRevert();

                state.error = "spinning failed: result = false";
                _view.OnSpinResultReceived(false, -1);
                yield break;
            }

            // The server id is 1-based, with 0 allowed. An id of 0 passes both checks but grants
            // nothing and reports sector -1.
            if (requestState.result.wheelGiftId < 0 || requestState.result.wheelGiftId > GameConfig.instance.wheelConfig.Count)
            {
                state.error = "spinning failed: wrong result id " + requestState.result.wheelGiftId + ", must be in range between 0 and " + GameConfig.instance.wheelConfig.Count;
                _view.OnSpinResultReceived(false, -1);
                yield break;
            }

            if (requestState.result.wheelGiftId - 1 >= 0 && requestState.result.wheelGiftId - 1 < GameConfig.instance.wheelConfig.Count)
            {
                // Example: id 3 grants wheelConfig[2], and the view is told sector 2.
                var cfg = GameConfig.instance.wheelConfig[requestState.result.wheelGiftId - 1];
                _game.playerStats.AddProduct((ProductType) cfg.type, (ulong) cfg.count);
            }
            // The failure paths above returned early, so the success flag passed here is true.
            _view.OnSpinResultReceived(requestState.isFailed == false, requestState.result.wheelGiftId - 1);
        }

        public IEnumerator AddFreeSpinTask(ProgressState state)
        {
            var requestState = state.SeparateSubProgressWithResult<GetFreeWheelSpinResponse>(1);
            GetFreeWheelSpinRequest parameters = new GetFreeWheelSpinRequest();

            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<GetFreeWheelSpinRequest, GetFreeWheelSpinResponse>(requestState, parameters));

            if (string.IsNullOrEmpty(requestState.error) == false)
            {
                Debug.LogWarning("AddFreeSpin request error: " + requestState.error);
                yield break;
            }

            // The server sends the remaining seconds; storing now plus that value keeps an
            // absolute Unix time.
            _game.playerStats.leftTimeForFreeSpin = requestState.result.leftTimeForFreeSpin + DateUtils.TimeNowUnixTimestamp();
            ulong currentSpins = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.GetProductsAmount(ProductType.WheelOfFortune) : 0;
            ulong newSpins = requestState.result.spinCount;
            RevertAction dummy = null;

            // Adds or subtracts only the difference, so the local count ends equal to the server's
            // spinCount. Example: 2 local and 5 from the server adds 3.
            if (newSpins > currentSpins)
            {
                _game.playerStats.AddProduct(ProductType.WheelOfFortune, newSpins - currentSpins);
            }
            else if (newSpins < currentSpins)
            {
                _game.playerStats.SubstractProduct(ProductType.WheelOfFortune, currentSpins - newSpins, out dummy);
            }

            _view.SetFreeSpinElement();
            _view.OnItemsBought((int)(newSpins - currentSpins));
        }
        private IEnumerator BuySpinsRequest(ProgressState state, int amount)
        {
            BuyProductRequest parameters = new BuyProductRequest()
            {
                type = (int)ProductType.WheelOfFortune,
                count = amount
            };

            // The response body is not read; only the error is copied to the task state, which is
            // how BuySpins learns of a failure.
            var requestState = new ProgressWithResultState<JObject>();


            yield return state.SafeContinue(
                _game.backendConnection.SendServerRequestAsync<BuyProductRequest, JObject>(requestState, parameters)
            );

            if (string.IsNullOrEmpty(requestState.error) == false)
            {
                state.error = requestState.error;
            }
        }
    }
}
