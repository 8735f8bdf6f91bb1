/*
 * Builds the on-screen tile for one day of a daily reward. The factory loads a view prefab named
 * by the reward data's viewType, falling back to a shared stub prefab, then instantiates it and
 * calls Init with the day data and the current day. Init marks earlier days as collected, labels
 * the day relative to today and hands the items to the subclass layout. The fixed layout fills its
 * item slots one to one. Animate starts every item animation, then flushes the flying-prizes
 * animator, which receives the completion callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Kiss.Config;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Kiss.UI.Effects;
using Mellemex.Utils;

namespace Kiss
{
	public abstract class ADailyRewardView : MonoBehaviour
	{
		[SerializeField]
		private GameObject collectedMark;
		[SerializeField]
		private Text dayCountText;
		[SerializeField]
		protected List<RewardItemView> rewardItemsViews;
		
		/// <summary>
		/// Localization keys; the English text passed with each key is the fallback that GetString
		/// receives.
		/// </summary>
		private const string dayCountKey = "unity_free_daily_rewards_day";
		private const string todayKey = "unity_free_daily_rewards_today";
		private const string tomorrowKey = "unity_free_daily_rewards_tomorrow";
		
		protected abstract void SetItems(IEnumerable<FreeNoviceBonusItemData> itemsData); 

		public void Init(FreeNoviceBonusData dailyRewardData, int currentDay)
		{
			if (collectedMark != null)
			{
				// Only days strictly before the current day show the mark, so the current day's
				// own tile stays uncollected.
				collectedMark.SetActive(dailyRewardData.day < currentDay);
			}
			
			if (dayCountText != null)
			{
				SetDay(dailyRewardData.day, currentDay);
			}

			SetItems(dailyRewardData.itemsData);
		}
	
		/// <summary>
		/// With currentDay 3: day 3 reads "Today", day 4 reads "Tomorrow", and day 7 reads "Day 8"
		/// because the label is one-based.
		/// </summary>
		private void SetDay(int rewardDay, int currentDay)
		{
			if (rewardDay == currentDay)
			{
				dayCountText.text = LocalizationData.instance.GetString(todayKey, "Today");
				dayCountText.fontStyle = FontStyle.Bold;
				return;
			}
			if (rewardDay == currentDay + 1)
			{
				dayCountText.text = LocalizationData.instance.GetString(tomorrowKey, "Tomorrow");
				dayCountText.fontStyle = FontStyle.Bold;
				return;
			}

			dayCountText.text =
				string.Format(LocalizationData.instance.GetString(dayCountKey, "Day {0}"),
					rewardDay + 1);
		}

		public void Animate(Action completeHandler)
		{
			rewardItemsViews.ForEach(it => it.Animate());
			
			// The caller's handler goes to the prize animator, so completion follows the flush
			// rather than the item animations started above.
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, completeHandler);
		}
	}
	
	public class FixedDailyRewardView : ADailyRewardView
	{
		protected override void SetItems(IEnumerable<FreeNoviceBonusItemData> itemsData)
		{
			// The item count must equal the slot count exactly. On a mismatch the error is logged
			// and no slot is initialized. itemsData is enumerated twice, here and in the loop.
			if (this.rewardItemsViews.Count != itemsData.Count())
			{
				Debug.LogError("Layout does not support this amount of items");
				return;
			}

			int i = 0;
			foreach (var itemData in itemsData)
			{
				// Items go to slots in enumeration order, so the first item fills the first slot.
				rewardItemsViews[i].Init(itemData);
				i++;
			}

		}
	}
	public class ContentProvider : Singleton<ContentProvider>
	{
		private const string UniversalStatsItemId = "UniversalStatsItem";

		public T GetContent<T>(string resource, string feature) where T : UnityEngine.Object
		{
			// Feature "FreeNoviceBonus" with resource "X" gives
			// Dialogs/Resources/FreeNoviceBonus/X, joined with the platform's path separator.
			var resourcePath = Path.Combine("Dialogs", Path.Combine("Resources",Path.Combine(feature, resource)));
			T view = Resources.Load<T>(resourcePath);
			if (view == null)
			{
				// The stub keeps the same folder and swaps the resource name for the universal
				// item. If the stub is also absent, null is returned.
				var stubResourcePath = resourcePath.Replace(resource, UniversalStatsItemId);
				view = Resources.Load<T>(stubResourcePath);
			}

			return view;
		}
	}

	public class DailyRewardViewFactory
	{
		private const string FeatureId = "FreeNoviceBonus";

		public DailyRewardViewFactory()
		{
		}

		public ADailyRewardView Create(FreeNoviceBonusData dailyRewardData, int currentDay)
		{
			// The data's viewType selects which prefab is used for this day.
			var prefab = Singleton<ContentProvider>.instance.GetContent<ADailyRewardView>(dailyRewardData.viewType, FeatureId);

			// A null prefab, meaning neither the named view nor the stub was found, makes
			// Instantiate fail.
			var view = GameObject.Instantiate<ADailyRewardView>(prefab);

			view.Init(dailyRewardData, currentDay);

			return view;
		}
	}
}
