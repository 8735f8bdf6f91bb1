/*
 * Scroll widget for one row of photos. It reuses its existing child PhotoItems and creates more
 * from the prefab only when the row holds more photos than it has children. It also marks the
 * row's chosen photo and forwards clicks together with the row data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotoItemsRow : IScrollElementWidget
	{
		[SerializeField]
		PhotoItem _itemPrefab;

		PhotoItemsRowData _rowData;

		public override void SetupData(IScrollElementData data)
		{
			if (!(data is PhotoItemsRowData))
			{
				return;
			}
			_rowData = data as PhotoItemsRowData;
			Setup();
		}

		void Setup()
		{
			List<PhotoItem> widgets = new List<PhotoItem>();
			// All children are hidden first, and those not reused below stay hidden, so a row
			// widget with three children given one photo shows one item.
			for (int i = 0; i < transform.childCount;i++)
			{
				var widgetObject = transform.GetChild(i).gameObject;
				var widgetComponent = widgetObject.GetComponent<PhotoItem>();
				widgets.Add(widgetComponent);
				widgetObject.SetActive(false);
			}

			int index = 0;
			foreach (PhotoItemData elementData in _rowData.photoItemsData)
			{
				PhotoItem item;
				if (widgets.Count > 0)
				{
					item = widgets[0];
					item.gameObject.SetActive(true);
					widgets.RemoveAt(0);
				}
				else
				{
					item = Object.Instantiate(_itemPrefab.gameObject, transform).GetComponent<PhotoItem>();
				}
				item.SetupData(elementData);
				// A chosen index of -1 matches no position, so no item is marked.
				item.SetChosen(index == _rowData.GetChosenPhotoIndex());
				// Plain assignment replaces the handler left from an earlier setup, so a reused
				// item reports each click once.
				item.onClicked = OnPhotoClicked;
				index++;
			}
		}

		void OnPhotoClicked(IScrollElementData data)
		{
			PhotoItemData photoItem = data as PhotoItemData;
			if (_rowData.onClick != null)
			{
				_rowData.onClick(photoItem, _rowData);
			}
		}

	}

}
