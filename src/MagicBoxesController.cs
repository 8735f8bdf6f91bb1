/*
 * Manages magic box and league pass packs sold through the store: it loads and splits them, tracks
 * whether each kind is available, runs purchases and schedules automatic display of the magic box
 * dialog. SetupDependencies stores the game and listens for MagicboxPurchased backend events.
 * Initialize is a coroutine that resets state, waits for the store, splits the packs by whether
 * they carry a league pass and starts timers. PurchasePack starts a store task. On success it
 * grants the products and disables the bought kind once animationCallback finishes; on failure it
 * reverts league changes and re-enables the buttons.
 */
using System.Collections;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Network.Events;
using System.Collections.Generic;
using System.Linq;
using Kiss.IAP;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.UI.Dialogs.MagicBoxes;
using Kiss.Utils;
using UnityEngine;
using Kiss.Stats;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss
{
    public class MagicBoxesController : SingletonMonoBehaviour<MagicBoxesController>
    {
        /// <summary>
        /// Raised at the end of Initialize when magic boxes become available; leaguepassInitialized
        /// does the same for league pass packs.
        /// </summary>
        public System.Action initialized;
        public System.Action leaguepassInitialized;

        public System.Action<MagicBoxPackData> purchaseSuccess;
        public System.Action purchaseFailed;

        public List<MagicBoxPackData> magicboxPacks { get; private set; }
        public List<MagicBoxPackData> leaguepassPacks { get; private set; }
        public ulong lastShowTime { get; private set; }

        public System.Action magicboxesDisabled;
        public System.Action leaguepassDisabled;
        public System.Action onReset;

        /// <summary>
        /// Post-purchase coroutines wait on this before disabling packs or fetching them again.
        /// Initialize and Reset replace it with a new instance, and each purchase start resets it.
        /// </summary>
        public WaitCallback animationCallback;
        /// <summary>
        /// Seconds; both delays default to 2 hours (7200) and are compared with differences of
        /// ServerTime.time.
        /// </summary>
        [SerializeField] public ulong _autoShowingDelay = 2 * 60 * 60;

        [SerializeField] public ulong _autoShowingInRoomDelay = 2 * 60 * 60;
        /// <summary>
        /// True only after Initialize has loaded packs whose first magic box pack has a positive
        /// timeout, and until DisableMagicboxes or Reset runs.
        /// </summary>
        public bool isBoxesAvailable {
            get {
                if (_isInitialized && _isBoxesAvailable)
                    return true;
                else
                    return false;
            }
        }

        public bool isLeaguepassAvailable {
            get {
                if (_isInitialized && _isLeaguepassAvailable)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Auto-show is allowed at once when the first pack is of type p_nvc_m or p_nvc_m_e.
        /// Otherwise it needs more than _autoShowingDelay seconds since lastShowTime: last shown at
        /// 10000 with delay 7200 passes from 17201 on.
        /// </summary>
        public bool canShowAuto {
            get {
                if (isBoxesAvailable) {
                    if (magicboxPacks.Count > 0 && (magicboxPacks[0].pack.type == Kiss.Config.MagicBox.MagicBoxTypes.p_nvc_m.ToString() || magicboxPacks[0].pack.type == Kiss.Config.MagicBox.MagicBoxTypes.p_nvc_m_e.ToString())) {
                        return true;
                    } else if (ServerTime.time - lastShowTime > _autoShowingDelay) {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool canShowAutoInRoom {
            get {
                float tolerance = 3f;
                if (!isBoxesAvailable)
                    return false;
                if (_game.uiManager == null)
                    return false;
                if (_game.uiManager.currentScreen == null)
                    return false;
                var type = _game.uiManager.currentScreen.GetType();
                if (type != typeof(Kiss.UI.Room.RoomScreen))
                    return false;
                // The arithmetic is unsigned, so this passes only inside a 3-second window after
                // the delay. With delay 7200 and last show 10000, time 17200 gives 0 and 17203
                // gives 3, both allowed; 17204 is rejected, and 17199 wraps to a huge value and is
                // rejected too.
                if ((float)(ServerTime.time - lastShowTime - _autoShowingInRoomDelay) > tolerance)
                    return false;

                return true;
            }
        }


        /// <summary>
        /// Selects which packs a dialog or button refers to; all is left in OnBoxPurchasedReceived
        /// when the id matches no loaded pack.
        /// </summary>
        public enum PackFilter
        {
            magicbox,
            leaguepass,
            all
        }

        /// <summary>
        /// Constructed active. Reset turns them off, and Initialize turns them back on only for the
        /// kinds that are available.
        /// </summary>
        public ButtonState magicboxButtonState = new ButtonState(PackFilter.magicbox);
        public ButtonState leaguepassButtonState = new ButtonState(PackFilter.leaguepass);

        bool _isInitialized = false;
        bool _isBoxesAvailable = false;
        bool _isLeaguepassAvailable = false;
        Game _game;

        /// <summary>
        /// Pack of the purchase in progress, set by PurchasePack and read by the completion
        /// callbacks; a second purchase overwrites it.
        /// </summary>
        MagicBoxPackData purchasingBox;
        Coroutine _disableMagicboxByTimerCoroutine;
        Coroutine _disableMagicboxCoroutine;
        Coroutine _disableLeaguepassCoroutine;
        Coroutine _autoshowCoroutine;
        /// <summary>
        /// Collects undo actions for the league changes PurchasePack applies when a league pass
        /// purchase starts; PurchaseFailed applies them.
        /// </summary>
        private RevertAction _leaguepassRevert = new RevertAction();
        private string _statisticPlace = string.Empty;

        public void ShowMagicBoxesDialog(string fromPlace = "", bool needUpdateTime = false)
        {
            if (!_isInitialized) {
                Debug.LogError("[MagicBoxesController] Magic boxes was not initialized");
                return;
            }

            // isBoxesAvailable already includes _isInitialized; the separate check above only
            // gives a distinct log message.
            if (!isBoxesAvailable) {
                Debug.LogError("[MagicBoxesController] Magic boxes unavailable");
                return;
            }

            if (magicboxPacks != null && magicboxPacks.Count > 0) {
                SingletonMonoBehaviour<KissUI>.instance.ShowDialogImmediately<MagicBoxesDialog>(new MagicBoxData(PackFilter.magicbox, magicboxPacks, fromPlace, needUpdateTime));
            } else {
                Debug.LogError("[MagicBoxesController] Can't show magic boxes dialog, because didnt found packs");
            }
        }

        public bool ShowLeaguePassDialog(string fromPlace = "")
        {
            if (!_isInitialized) {
                Debug.LogError("[MagicBoxesController] League pass was not initialized");
                return false;
            }

            if (!_isLeaguepassAvailable) {
                Debug.LogError("[MagicBoxesController] league pass unavailable");
                return false;
            }

            if (leaguepassPacks == null || leaguepassPacks.Count == 0) {
                Debug.LogError("[MagicBoxesController] League pass packs == null");
                return false;
            }

            // With an active league, only passes above the player's current leagueId are offered.
            // At league 2, passes for levels 3 and 4 are shown and level 2 is not.
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.status == LeagueStatus.active) {
                var packs = leaguepassPacks.FindAll(x => x.pack.leaguePass.level > ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.leagueId);
                if (packs != null && packs.Count > 0) {
                    SingletonMonoBehaviour<UIManager>.instance.ShowDialog<MagicBoxesDialog>(new MagicBoxData(PackFilter.leaguepass, packs, fromPlace, false));
                    return true;
                }

                Debug.LogError("[MagicBoxesController] Can't show league pass dialog, because didnt found packs");
                return false;
            }

            // Without an active league the unavailable dialog explains why: newbies see the
            // minimum kisses requirement put in place of {value}, and any other status gets the
            // waiting text.
            string message = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.league.status == LeagueStatus.unavailableNewbie
                ? LocalizationData.instance.GetString("league_not_enough_kisses_placeholder_text", "Not enough kisses. Required {value}").Replace("{value}", SingletonMonoBehaviour<GameConfig>.instance.minKissesForLeagues.ToString())
                : LocalizationData.instance.GetString("league_waiting_placeholder_text", "Please wait. Rewards are being sent out and new groups are forming.");

            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<LeaguepassUnavailableDialog>(message);

            return false;
        }

        public void SetupDependencies(Game game)
        {
            _game = game;
            BackendConnection.AddEventsListener<MagicboxPurchased>(OnBoxPurchasedReceived);
        }

        public IEnumerator Initialize(ProgressState state)
        {
            // Stops running coroutines and clears packs and flags first, so the steps below start
            // with no packs and no timers.
            Reset();

            Debug.Log("[MagicBoxesController] Initialize");

            // A missing key reads as "0", so lastShowTime is 0 and the delay check in canShowAuto
            // passes at once.
            lastShowTime = ulong.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.magicBoxLastShowingTime, 0.ToString()));

            // Pack data is read only after the store reports it is initialized.
            yield return SingletonMonoBehaviour<MobilePayments>.instance.storeInitialized;
            var allpacks = SingletonMonoBehaviour<MobilePayments>.instance.GetMagicBoxPacksData().ToList();
            // Packs without a leaguePass are magic boxes and the rest are league passes. When the
            // store returns none, the coroutine ends here without calling state.Complete.
            if (allpacks != null && allpacks.Count > 0) {
                magicboxPacks = allpacks.FindAll(x => x.pack.leaguePass == null);
                leaguepassPacks = allpacks.FindAll(x => x.pack.leaguePass != null);
                _isInitialized = true;
            } else {
                yield break;
            }

            // Only the first magic box pack decides availability: it must exist and have a
            // positive timeout in seconds. The same timeout sets when DisableMagicBoxesByTimer
            // turns the boxes off.
            if ((magicboxPacks != null && magicboxPacks.Count > 0) && magicboxPacks[0].pack != null && magicboxPacks[0].pack.timeout > 0) {
                _isBoxesAvailable = true;

                if (_disableMagicboxByTimerCoroutine != null)
                    StopCoroutine(_disableMagicboxByTimerCoroutine);
                _disableMagicboxByTimerCoroutine = StartCoroutine(DisableMagicBoxesByTimer(magicboxPacks[0].pack.timeout));

                // Only p_nvc_m as the first pack starts the in-room auto-show loop; p_nvc_m_e does
                // not, though canShowAuto treats both alike.
                if (magicboxPacks[0].pack.type == MagicBox.MagicBoxTypes.p_nvc_m.ToString()) {
                    if (_autoshowCoroutine != null)
                        StopCoroutine(_autoshowCoroutine);
                    _autoshowCoroutine = StartCoroutine(AutoShowDialogInRoom());
                }

                if (initialized != null) {
                    initialized();
                }
            } else {
                string text = string.Empty;
                if (magicboxPacks == null)
                    text = "Can't initialize magic boxes controller, packs == null";
                else if (magicboxPacks.Count == 0)
                    text = "Can't initialize magic boxes controller, packs.count == null";
                else if (magicboxPacks[0].pack != null && magicboxPacks[0].pack.timeout <= 0)
                    text = "Can't initialize magic boxes controller, packs.count.timeout <= 0";

                Debug.Log(text);
            }


            if (leaguepassPacks != null && leaguepassPacks.Count > 0) {
                _isLeaguepassAvailable = true;

                if (leaguepassInitialized != null) {
                    leaguepassInitialized();
                }
            }

            if (isBoxesAvailable)
                magicboxButtonState.isActive = true;
            if (isLeaguepassAvailable)
                leaguepassButtonState.isActive = true;

            // A new callback, so later purchases and events do not wait on an instance left from
            // before.
            animationCallback = new WaitCallback();

            state.Complete();
        }

        /// <summary>
        /// Fetches the pack list from the backend and passes it to magicBoxesConfig.ResetPacks. It
        /// does not run Initialize or change this controller's lists.
        /// </summary>
        IEnumerator ReinitializeMagicboxPacks()
        {
            var state = new ProgressState();

            var requestState = state.SeparateSubProgressWithResult<List<MagicBox>>(0.9f);
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<GetMagicBoxPacks, List<MagicBox>>(requestState, new GetMagicBoxPacks()));

            if (requestState.isSuccess) {
                List<MagicBox> magicBoxes = requestState.result;

                _game.gameConfig.magicBoxesConfig.ResetPacks(magicBoxes);
            } else {
                Debug.LogError("[MagicBoxesController] Can't reinitialize magic boxes: " + requestState.error);
            }
        }

        public void Reset()
        {
            Debug.Log("[MagicBoxesController] Reset");
            _isInitialized = false;
            _isBoxesAvailable = false;
            _isLeaguepassAvailable = false;

            magicboxButtonState.isActive = false;
            leaguepassButtonState.isActive = false;

            magicboxPacks = null;
            leaguepassPacks = null;

            animationCallback = new WaitCallback();

            onReset.Dispatch();

            // The coroutine fields are stopped but not set to null; each start site also stops the
            // previous coroutine before starting a new one.
            if (_autoshowCoroutine != null) {
                StopCoroutine(_autoshowCoroutine);
            }

            if (_disableMagicboxByTimerCoroutine != null) {
                StopCoroutine(_disableMagicboxByTimerCoroutine);
            }

            if (_disableMagicboxCoroutine != null) {
                StopCoroutine(_disableMagicboxCoroutine);
            }

            if (_disableLeaguepassCoroutine != null) {
                StopCoroutine(_disableLeaguepassCoroutine);
            }
        }

        public void UpdateLastShowingTime()
        {
            // Stored as a string because PlayerPrefs has no ulong setter; Initialize parses it
            // back.
            lastShowTime = ServerTime.time;
            PlayerPrefs.SetString(PlayerPrefsKeys.magicBoxLastShowingTime, lastShowTime.ToString());
        }

        /// <summary>
        /// Searches the store's full pack list, not magicboxPacks or leaguepassPacks, and returns
        /// the first pack with a matching sku, or null.
        /// </summary>
        public MagicBoxPackData GetPackDataBySku(string sku)
        {
            var packs = SingletonMonoBehaviour<MobilePayments>.instance.GetMagicBoxPacksData();
            foreach (var packData in packs) {
                if (packData != null && packData.pack != null && packData.pack.sku == sku) {
                    return packData;
                }
            }

            return null;
        }

        public void DisableMagicboxes()
        {
            _isBoxesAvailable = false;
            if (magicboxesDisabled != null)
                magicboxesDisabled();
        }

        public void DisableLeaguepass()
        {
            _isLeaguepassAvailable = false;
            if (leaguepassDisabled != null)
                leaguepassDisabled();
        }

        public void PurchasePack(string sku, string statisticPlace)
        {
            _statisticPlace = statisticPlace;
            purchasingBox = GetPackDataBySku(sku);
            if (purchasingBox == null) {
                Debug.LogException(new System.Exception("Dont found magic box pack data in MagicBoxedDialog > PurchasePack"));
                return;
            }

            if (purchasingBox.pack == null) {
                Debug.LogException(new System.Exception("Magic box pack is null in MagicBoxedDialog > PurchasePack"));
                return;
            }

            Statistic.Send(LogKeys.purchaseMagicPackClicked, GetPackDataBySku(sku).pack.id.ToString(), _statisticPlace);

            // Resetting the callback makes the post-purchase coroutines wait for the animation of
            // this purchase.
            animationCallback.Reset();
            var task = new FunctionalTaskWith2Parameters<string, string>(SingletonMonoBehaviour<MobilePayments>.instance.PurchasePack, sku, _statisticPlace);
            task.onCompleted += PurchaseSucceed;
            task.onFailed += PurchaseFailed;
            task.Start();

            // For a league pass, tour points are reset and a cup is added for each league from the
            // current one up to, but not including, the pass level. Each undo goes into
            // _leaguepassRevert. With leagueId 2 and level 5, cups are added for 2, 3 and 4.
            if (purchasingBox.pack.leaguePass != null) {
                _leaguepassRevert += _game.playerStats.profile.ResetTourPoints();

                for (uint leagueId = PlayerStats.readOnly.league.leagueId; leagueId < purchasingBox.pack.leaguePass.level; leagueId++) {
                    _leaguepassRevert += _game.playerStats.profile.AddLeagueCup(leagueId);
                }

                leaguepassButtonState.isActive = false;
            } else
                magicboxButtonState.isActive = false;
        }

        void PurchaseSucceed()
        {
            Statistic.Send(LogKeys.purchaseMagicPackSuccess, string.Empty, _statisticPlace);

            if ((purchasingBox != null) && (purchasingBox.pack != null)) {

                // Coins products are skipped and every other product is added to player stats.
                // Every non-null sku in the pack's set is then added to the inventory as an
                // expiring good.
                foreach (var saleProduct in purchasingBox.pack.products) {
                    if (saleProduct.productId == ProductType.Coins) {
                        continue;
                    }

                    _game.playerStats.AddProduct(saleProduct.productId, (ulong)saleProduct.count);
                }

                var packSkus = purchasingBox.pack.@set;
                foreach (var sku in packSkus) {
                    if ((sku != null) && (_game.playerStats.inventory != null)) {
                        _game.playerStats.inventory.AddExpiredGood(sku);
                    }
                }
            }
            // The bought kind is disabled only after animationCallback stops waiting. A magic box
            // disables boxes, and a league pass disables the league pass after logging the current
            // league and pass level.
            if (purchasingBox.pack.leaguePass == null) {
                if (_disableMagicboxCoroutine != null)
                    StopCoroutine(_disableMagicboxCoroutine);
                _disableMagicboxCoroutine = StartCoroutine(DisableMagicboxAfterAnimation());
            } else {
                Statistic.Send(LogKeys.leaguepassPurchaseSuccess, PlayerStats.readOnly.league.leagueId.ToString(), purchasingBox.pack.leaguePass.level.ToString());
                if (_disableLeaguepassCoroutine != null)
                    StopCoroutine(_disableLeaguepassCoroutine);
                _disableLeaguepassCoroutine = StartCoroutine(DisableLeaguepassAfterAnimation());
            }

            if (purchaseSuccess != null) {
                purchaseSuccess(purchasingBox);
            }
        }

        void PurchaseFailed(string error)
        {
            Statistic.Send(LogKeys.purchaseMagicPackFailed, error, _statisticPlace);

            // Buttons come back only for kinds that are still available. The revert undoes the
            // league changes made in PurchasePack.
            if (isBoxesAvailable)
                magicboxButtonState.isActive = true;
            if (isLeaguepassAvailable)
                leaguepassButtonState.isActive = true;

            _leaguepassRevert.ApplyRevert();

            if (purchaseFailed != null) {
                purchaseFailed();
            }
        }

        /// <summary>
        /// Sorts the server-reported pack id into a kind. If no animation is pending, that kind is
        /// disabled right away; otherwise nothing is disabled here. A refetch of packs always
        /// follows once the animation ends.
        /// </summary>
        private void OnBoxPurchasedReceived(MagicboxPurchased eventData)
        {
            PackFilter filter = PackFilter.all;
            if (magicboxPacks.Exists(x => x.pack.id == eventData.id))
                filter = PackFilter.magicbox;
            else if (leaguepassPacks.Exists(x => x.pack.id == eventData.id))
                filter = PackFilter.leaguepass;

            if (animationCallback == null || !animationCallback.keepWaiting) {
                if (filter == PackFilter.magicbox)
                    DisableMagicboxes();
                if (filter == PackFilter.leaguepass)
                    DisableLeaguepass();
            }

            StartCoroutine(ReinitializeAfterAnimation());
        }

        /// <summary>
        /// delay is the first pack's timeout in seconds, passed from Initialize.
        /// </summary>
        IEnumerator DisableMagicBoxesByTimer(float delay)
        {
            yield return new WaitForSeconds(delay);
            DisableMagicboxes();
        }

        private IEnumerator DisableMagicboxAfterAnimation()
        {
            // Holds the current callback instance, so a Reset that replaces animationCallback
            // during the wait does not change what this coroutine waits on.
            var waitForAnimation = animationCallback;
            yield return waitForAnimation;

            DisableMagicboxes();
        }

        private IEnumerator DisableLeaguepassAfterAnimation()
        {
            var waitForAnimation = animationCallback;
            yield return waitForAnimation;

            DisableLeaguepass();
        }

        private IEnumerator ReinitializeAfterAnimation()
        {
            var waitForAnimation = animationCallback;
            yield return waitForAnimation;

            // The refetch runs on CoroutinesHost rather than on this behaviour. League status is
            // updated right away, without waiting for the refetch.
            CoroutinesHost.StartCoroutine(ReinitializeMagicboxPacks());
            _game.playerStats.UpdateLeagueStatus();
        }

        /// <summary>
        /// Loops while the first pack lasts at least an hour. It waits until the in-room delay
        /// since lastShowTime has passed, capped so the wait ends an hour before the pack timeout.
        /// It then shows the dialog if canShowAutoInRoom holds, or retries after 30 seconds. With
        /// delay 7200, last show 1000 s ago and timeout 5400, the wait of 6200 is cut to 1800.
        /// </summary>
        IEnumerator AutoShowDialogInRoom()
        {
            while (true) {
                long hour = 60 * 60;
                if (magicboxPacks == null || magicboxPacks.Count == 0) {
                    yield break;
                }

                // A missing pack or a timeout under one hour ends the loop.
                if ((magicboxPacks[0].pack == null) || (magicboxPacks[0].pack.timeout < hour)) {
                    yield break;
                }

                long delay = 0;
                var timeOfLastShow = (long)ServerTime.time - (long)lastShowTime;
                delay = (long)_autoShowingInRoomDelay - timeOfLastShow;

                if (delay < 0) {
                    delay = 0;
                }

                if ((long)magicboxPacks[0].pack.timeout < delay + hour) {
                    delay = magicboxPacks[0].pack.timeout - hour;
                }

                if (delay > 0) {
                    yield return new WaitForSeconds(delay);
                }

                if (canShowAutoInRoom) {
                    ShowMagicBoxesDialog("roomAutoshow");
                } else {
                    var relaxTime = 30f; //sec
                    yield return new WaitForSeconds(relaxTime);
                }
            }
        }
    }
}
