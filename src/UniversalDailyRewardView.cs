/*
 * Fills the daily reward view by creating one RewardItemView per item under the placeholder,
 * initializing it and adding it to the inherited rewardItemsViews list.
 */
using System.Collections.Generic;
using Kiss.Config;
using UnityEngine;

namespace Kiss
{
	public class UniversalDailyRewardView : ADailyRewardView
	{
		[SerializeField] private Transform _placeholder;
		[SerializeField] private RewardItemView _rewardItemViewPrefab;
		
		
		protected override void SetItems(IEnumerable<FreeNoviceBonusItemData> itemsData)
		{
			foreach (var itemData in itemsData)
			{
				var itemView = Instantiate(_rewardItemViewPrefab, _placeholder);
				itemView.Init(itemData);
				itemView.transform.SetParent(_placeholder);
				rewardItemsViews.Add(itemView);
			}
		}
	}
}
