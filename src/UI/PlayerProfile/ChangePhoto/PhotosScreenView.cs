/*
 * Shows photo rows in a vertical scroller and keeps one chosen photo across all rows. Each click
 * clears the previous row's choice and marks the new one, then redraws both rows. Saving uses the
 * most recent choice.
 */
using System.Collections.Generic;
using System.Linq;
using Mellemex.Socnet;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotosScreenView : SpinnerLoadingScreen<PhotosScreen>
	{
		[SerializeField]
		Text _titleText;
		[SerializeField]
		VerticalScroller _verticalScroller;

		List<IScrollElementData> _rowsData;
		PhotoItemsRowData _lastChosenRowData;
		Photo _chosenPhoto;
		public void SetRowsData(List<PhotoItemsRowData> data)
		{
			// Every row gets this view's click handler before the rows reach the scroller.
			_rowsData = data.Select(rowData => (IScrollElementData)rowData).ToList();
			_rowsData.ForEach(elementData => 
				{
					PhotoItemsRowData rowData = elementData as PhotoItemsRowData;
					rowData.onClick = OnPhotoInRowClicked;
				});
			_verticalScroller.SetData(_rowsData);
		}

		public void SetScreenTitle(string title)
		{
			_titleText.text = title;
		} 

		void OnPhotoInRowClicked(PhotoItemData photoItemData, PhotoItemsRowData rowData)
		{
			// For example, choosing the third photo of row 0 and then the first of row 4 resets
			// row 0 to -1 and redraws it, then sets row 4 to 0.
			if (_lastChosenRowData != null)
			{
				int lastChosenIndex = _rowsData.IndexOf(_lastChosenRowData);
				_lastChosenRowData.ClearChosenPhotoIndex();
				// The old row is redrawn only if it is still in the current row list.
				if (lastChosenIndex >= 0)
				{
					_verticalScroller.SetDataInWidget(lastChosenIndex, _lastChosenRowData);
				}
			}
			rowData.ChangeChosenPhotoIndex(rowData.photoItemsData.IndexOf(photoItemData));
			int index = _rowsData.IndexOf(rowData);
			if (index >= 0)
			{
				_verticalScroller.SetDataInWidget(index, rowData);
			}
			_lastChosenRowData = rowData;
			_chosenPhoto = photoItemData.photo;
		}

		public void OnBackButtonPressed()
		{
			_viewModel.ShowPreviousScreen();
		}

		public void OnSaveButtonPressed()
		{
			// Saving does nothing until a photo has been chosen.
			if (_chosenPhoto != null)
			{
				_viewModel.SavePhoto(_chosenPhoto);
			}
		}
	}
}
