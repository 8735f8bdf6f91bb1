/*
 * Tracks the time-limited x2 league sale. Initialize reads the finish time from the sales config
 * and marks the sale active while that time is ahead of the local clock. It then raises onStarted
 * and restarts a timer coroutine, which resets the state and raises onCompleted once less than a
 * second remains. A SaleX2Activate backend event of the league type stores the new finish time,
 * runs Initialize again and asks the UI to check the x2 sale dialogs.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Config.Sales;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Newtonsoft.Json;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Sales
{
	[Serializable]
	public class SaleLeagueX2Controller
	{
		[SerializeField]
		private bool _verboseLogging;

		private const float _timeUpdateInterval = 1;

		private Coroutine _timer;

		public bool isActive
		{
			get;
			private set;
		}

		public DateTime finishTime
		{
			get;
			private set;
		}

		public event Action onStarted, onCompleted;

		public SaleLeagueX2Controller()
		{
			// Every constructed instance subscribes to activation events as soon as it is created.
			BackendConnection.AddEventsListener<SaleX2Activate>(OnStartReceived);
		}

		public void Initialize()
		{
			if(SingletonMonoBehaviour<GameConfig>.instance.sales != null)
			{
				finishTime = DateUtils.ConvertToDateTime(SingletonMonoBehaviour<GameConfig>.instance.sales.leagueX2FinishTime);
			
				// Active only when finishTime is still in the future; a past or default finish
				// time leaves the sale inactive.
				isActive = DateTime.Compare(DateTime.Now, finishTime) < 0;
			}
			else
			{
				isActive = false;
			}

			if(isActive)
			{
				if(onStarted != null) onStarted();
				// Stops any running timer first, so calling Initialize again keeps a single
				// countdown.
				if(_timer != null) CoroutinesHost.StopCoroutine(_timer);
				_timer = CoroutinesHost.StartCoroutine(CompleteTimer());
			}

			if(_verboseLogging) Debug.Log("[X2 League Sale] " + (isActive ? "ACTIVE to " + finishTime : "not active"));
		}

		public void Reset()
		{
			isActive = false;
			finishTime = default(DateTime);
			_timer = null;
		}

		private void OnStartReceived(SaleX2Activate data)
		{
			if(data.type != SalesType.X2.league) return;

			if(_verboseLogging) Debug.Log("[X2 League Sale] start received");

			// The event's finish time is truncated to int before it is stored in the config.
			SingletonMonoBehaviour<GameConfig>.instance.sales.UpdateLeagueX2FinishTime((int) data.finishTime);

			Initialize();

			SingletonMonoBehaviour<KissUI>.instance.CheckSalesX2Dialogs("started");
		}

		private System.Collections.IEnumerator CompleteTimer()
		{
			// The loop exits once under one interval (1 s) is left. With 2.5 s remaining it waits
			// twice and then completes, about 0.5 s before finishTime.
			while(((finishTime - DateTime.Now).TotalSeconds >= _timeUpdateInterval))
			{
				yield return new WaitForSeconds(_timeUpdateInterval);
			}

			// Reset runs before onCompleted, so listeners already see isActive as false.
			Reset();

			if(onCompleted != null) onCompleted();

			if(_verboseLogging) Debug.Log("[X2 League Sale] completed by timer");

			_timer = null;
		}
	}
}
