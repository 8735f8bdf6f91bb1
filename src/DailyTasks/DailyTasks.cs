/*
 * Daily task UI components. TargetUIOpener maps a target name to the action that opens it; an
 * unknown name is logged as an error and ignored.
 */
using Kiss.Config;
using Kiss.Network;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using Kiss.UI.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace DailyTasks
{
	public class DailyTasksListContainer : MonoBehaviour
	{
	}
	
	public class WaitForNewDailyTasksView : MonoBehaviour
	{
		
		public void Refresh()
		{
			
		}
	}

	public class CollectRewardForDailyTasks : MonoBehaviour
	{
		public void CollectReward()
		{

		}
	}
	
	public class TasksListView : MonoBehaviour
	{		
		public void Init()
		{
			// Walks the daily tasks listed in the game config.
			foreach (var taskData in SingletonMonoBehaviour<GameConfig>.instance.dailyTaskConfig.tasks)
			{
				DailyTaskWidget view = null;
			}
		}
		
		private void ShowFullView(Kiss.Basic.DailyTask dailyTask)
		{

		}
	}
	
	public class DaiyTaskFullView : MonoBehaviour
	{
		public void Init(Kiss.Basic.DailyTask dailyTask)
		{

		}
		
		public void OpenTargetUI()
		{

		}
	}

	public class TargetUIOpener
	{
		/// <summary>
		/// Filled by Init; lookups use the default ordinal, case-sensitive string comparer.
		/// </summary>
		private Dictionary<string, Action> handlers;

		private void Init()
		{
			handlers = new Dictionary<string, Action>()
			{
				{"giftShop", OpenGiftShop}
			};
		}

		public void Open(string target)
		{
			Action action;
			// An unknown target is logged and returns without throwing, so callers get no failure
			// signal.
			if (!handlers.TryGetValue(target, out action))
			{
				Debug.LogError("Trying to open unsupported ui type");
				return;
			}

			action();
		}

		private void OpenGiftShop()
		{
		}
	}
}
