/*
 * Lobby widget for a collection sale: assigning data copies its title into the title text and its
 * end date into the Timer that Awake fetches from the same object.
 */
using UnityEngine;
using System;
using Mellemex.Utils;

namespace Kiss.UI.Lobby
{
	public class CollectionSaleLobbyWidget : LobbyWidget
	{
		[SerializeField]
		private PlayerIcon _playerIcon;

		public WidgetData data
		{
			set
			{
				UpdateWidgetData(value);
			}
		}

		private void UpdateWidgetData(WidgetData data)
		{
			_titleText.text = data.title;
			_timer.endTime = data.endDate;
		}

		private void Awake()
		{
			_type = Type.CollectionSale;
			_timer = GetComponent<Timer>();
		}

		[Serializable]
		public class WidgetData
		{
			public string title;
			public DateTime endDate;
		}
	}
}
