/*
 * Defines one row of the gift shop scroll and the widget that displays it. The row data carries up
 * to as many gifts as there are icons, the cost and point multipliers, the recipient count and the
 * press callbacks. SetupData pushes that data into the icons. Each icon press is routed back
 * through the row's stored actions, so the owner of the data decides what a press does.
 */
using System;
using Kiss.Config;
using System.Collections.Generic;
using Kiss.UI.Shop;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	public class GiftsItemsLineData : IScrollElementData
	{
		/// <summary>
		/// Multiplies both the cost and the points shown on each icon; 3 recipients with a cost
		/// multiplier of 1 gives a shown multiplier of 3.
		/// </summary>
		public int receiversCount = 1;

		public float costMultiplier = 1;
		
		public float tourPointsMultiplier = 1;
		
		public float contestPointsMultiplier = 1;
		
		public float clanPointsMultiplier = 1;

		public List<Gift> gifts;
		public string group;
		public bool isMyStore;

		public Action<GiftItemView> onIconPressed = null;
		public Action<GiftItemView> onIconLongPressed = null;
		public Action<GiftItemView, RectTransform> onIconBlockerPressed = null;

		public override string type { get { return "GiftsItemsLine"; } }
	}

	public class GiftsItemsLineView : IScrollElementWidget
	{
		/// <summary>
		/// Fixed set of icon slots; a row with fewer gifts hides the extra slots.
		/// </summary>
		[SerializeField] private List<GiftItemView> _icons;

		private GiftsItemsLineData _data;

		public override void SetupData(IScrollElementData data)
		{
			_data = data as GiftsItemsLineData;
			for (int i = 0; i < _icons.Count; i++)
			{
				if(i < _data.gifts.Count)
				{
					this._icons[i].gameObject.SetActive(true);
					// Contest gifts use the contest multiplier, then clan gifts use the clan
					// multiplier, and every other gift uses the tour multiplier; a gift flagged as
					// both contest and clan uses the contest one.
					float pointsMultiplier = _data.tourPointsMultiplier;

					if(_data.gifts[i].isContestGift)
					{
						pointsMultiplier = _data.contestPointsMultiplier;
					}
					else if(_data.gifts[i].isClanGift)
					{
						pointsMultiplier = _data.clanPointsMultiplier;
					}
					
					this._icons[i].Initialize(_data.gifts[i], _data.costMultiplier * _data.receiversCount, pointsMultiplier * _data.receiversCount, _data.isMyStore);
					// Handlers are set again on every SetupData, so a reused widget forwards
					// presses to the data it holds now.
					this._icons[i].onPressed = OnIconPressed;
					this._icons[i].onLongPressed = OnIconLongPressed;
					this._icons[i].onBlockerPressed = OnIconBlockerPressed;
				}
				else
				{
					this._icons[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The id is a slot index within this row, from 0 to the icon count minus one.
		/// </summary>
		public GiftItemView GetIconById(int id)
		{
			return _icons[id];
		}

		private void OnIconPressed(GiftItemView itemView)
		{
			if (_data != null && _data.onIconPressed != null)
			{
				_data.onIconPressed(itemView);
			}
		}

		private void OnIconLongPressed(GiftItemView itemView)
		{
			if (_data != null && _data.onIconLongPressed != null)
			{
				_data.onIconLongPressed(itemView);
			}
		}

		private void OnIconBlockerPressed(GiftItemView itemView, RectTransform rt)
		{
			if (_data != null && _data.onIconBlockerPressed != null)
			{
				_data.onIconBlockerPressed(itemView, rt);
			}
		}
	}
}
