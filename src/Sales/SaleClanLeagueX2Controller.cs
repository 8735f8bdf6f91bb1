/*
 * Tracks the double reward sale for clan league from a finish time in the sales config. It raises
 * onStarted when Initialize finds the sale still running. A polling coroutine then raises
 * onCompleted near the end. A socket event of the clan league type updates the config and runs
 * Initialize again. Events of the contest type are ignored here, since the contest controller
 * handles them.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.UI;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Sales
{
    [Serializable]
    public class SaleClanLeagueX2Controller
    {
        public event Action onStarted;
        public event Action onCompleted;
        
        public bool isActive { get; private set; }
        public DateTime finishTime { get; private set; }

        [SerializeField]
        private bool _verboseLogging;
        
        /// <summary>
        /// Polling step in seconds. It also sets how early the end is reported, which is less than
        /// one interval.
        /// </summary>
        private const float _timeUpdateInterval = 1f;
        private Coroutine _timer;

        public SaleClanLeagueX2Controller()
        {
            BackendConnection.AddEventsListener<SaleX2Activate>(OnStartReceived);
        }

        public void Initialize()
        {
            var sales = GameConfig.instance.sales;
            
            if (sales != null)
            {
                finishTime = DateUtils.ConvertToDateTime(sales.clanLeagueX2FinishTime);
                isActive = DateTime.Compare(DateTime.Now, finishTime) < 0;
                
                // A timer is started only for an active sale, so a sale that has already ended
                // raises neither event.
                if (isActive)
                {
                    if (onStarted != null) onStarted();
                    if (_timer != null) CoroutinesHost.StopCoroutine(_timer);
                    _timer = CoroutinesHost.StartCoroutine(CompleteTimer());
                }
            }
            else
            {
                isActive = false;
            }

            if (_verboseLogging) Debug.Log("[X2 Clan League Sale] " + (isActive ? "ACTIVE to " + finishTime : "not active"));
        }

        /// <summary>
        /// Also forgets the timer handle without stopping the coroutine, which is why CompleteTimer
        /// can call it.
        /// </summary>
        public void Reset()
        {
            isActive = false;
            finishTime = new DateTime();
            _timer = null;
        }
        
        private void OnStartReceived (SaleX2Activate data)
        {
            if (data.type != SaleX2Activate.Type.ClanLeague)
            {
                return;
            }
            
            if (_verboseLogging) Debug.Log("[X2 Clan League Sale] start received");
            
            // The finish time from the event is cast to int before it is stored in config.
            GameConfig.instance.sales.UpdateClanLeagueX2FinishTime((int)data.finishTime);
            Initialize();
            KissUI.instance.CheckSalesX2Dialogs("started");
        }
        
        private IEnumerator CompleteTimer ()
        {
            // The wait is re-read each second, so a later change to finishTime is picked up. For
            // example, with 3.5 s left the loop waits at 3.5, 2.5 and 1.5, then stops at 0.5 and
            // completes about 3 s later.
            while ((finishTime - DateTime.Now).TotalSeconds >= _timeUpdateInterval)
            {
                yield return new WaitForSeconds(_timeUpdateInterval);
            }
            
            // Reset runs before onCompleted, so listeners already see isActive as false.
            Reset();
            
            if (onCompleted != null) onCompleted();
            
            if (_verboseLogging) Debug.Log("[X2 Clan League Sale] completed by timer");
            _timer = null;
        }
    }
}
