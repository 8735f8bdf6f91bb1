/*
 * Holds the state of the magic kiss sale, built from the sales config, and signals its start and
 * end. The constructor subscribes to the server's start and finish events. A start event updates
 * the config and calls Initialize again, which reloads every field and restarts the end timer. The
 * sale can end by the server's finish event or by that local timer, and either way onCompleted is
 * raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Sales
{
    [Serializable]
    public class MagicKissSaleController
    {
        public event Action onStarted;
        public event Action onCompleted;

        public bool isActive { get; private set; }
        /// <summary>
        /// Always 1.
        /// </summary>
        public int saleId { get { return 1; } }
        public string titleText { get; private set; }
        public string descriptionText { get; private set; }
        public DateTime finishTime { get; private set; }
        public string urlMainPicture { get; private set; }

        public List<Kiss.Config.Sales.MagicKiss.MagicKissPackData> packs { get; private set; }

	    [SerializeField]
	    private bool _verboseLogging;
	    private Coroutine _timer;
        
        public MagicKissSaleController ()
        {
            BackendConnection.AddEventsListener<MagicKissSaleStart>(OnStartReceived);
            BackendConnection.AddEventsListener<MagicKissSaleFinish>(OnCompleteReceived);
        }

        public void Initialize()
        {
            if (GameConfig.instance.sales != null && GameConfig.instance.sales.magicKiss != null)
            {
                var saleData = GameConfig.instance.sales.magicKiss;
                titleText = saleData.title;
                descriptionText = saleData.description;
                finishTime = DateUtils.ConvertToDateTime(saleData.timeDisable);
                // The sale is active only while the current local time is before finishTime.
                isActive = (DateTime.Compare(DateTime.Now, finishTime) < 0);
                // The {resolution} placeholder in the config's image template is replaced with the
                // current resolution name.
                urlMainPicture = saleData.imageTemplate.Replace("{resolution}", Kiss.Utils.Resolution.currentName);
                packs = saleData.packs;
                if (isActive && onStarted != null) onStarted();
                // Whenever sale config is present, the timer is restarted, whether or not the sale
                // is active. Only one timer is kept.
                if (_timer != null) CoroutinesHost.StopCoroutine(_timer);
                _timer = CoroutinesHost.StartCoroutine(CompleteTimer());
            }
            else
            {
                isActive = false;
            }

            if (_verboseLogging) Debug.Log("[MagicKissSale] " + (isActive ? ("ACTIVE to " + finishTime) : "not active"));
        }

        /// <summary>
        /// Clears the active flag and finishTime without raising onCompleted or stopping the timer.
        /// </summary>
        public void Reset ()
        {
            isActive = false;
            finishTime = new DateTime();
        }

	    private void OnStartReceived (MagicKissSaleStart data)
	    {
		    if (_verboseLogging) Debug.Log("[MagicKissSale] start received");
            // Initialize reads from config, so the config must be updated first.
            GameConfig.instance.sales.UpdateMagicKissConfig(data);
            Initialize();
            KissUI.instance.CheckMagicalKissDialog("started");
        }

	    private void OnCompleteReceived (MagicKissSaleFinish data)
	    {
		    isActive = false;
		    if (onCompleted != null) onCompleted();
		    if (_verboseLogging) Debug.Log("[MagicKissSale] completed");
	    }

	    private IEnumerator CompleteTimer ()
        {
            // The wait is cut to whole seconds. For example, 12.8 s left waits 12 s, so the end is
            // reported up to a second early.
            yield return new WaitForSeconds((int)(finishTime - DateTime.Now).TotalSeconds);
            isActive = false;
            if (onCompleted != null) onCompleted();
            if (_verboseLogging) Debug.Log("[MagicKissSale] completed by timer");
	        _timer = null;
        }
    }
}
