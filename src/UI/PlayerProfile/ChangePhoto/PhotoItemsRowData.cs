/*
 * Row data for the photo grid. It holds the photo entries PhotosScreen puts in a row (at most
 * maxItemsCount), the click callback set by the view, and the position of the chosen photo in the
 * row.
 */
using System;
using System.Collections.Generic;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotoItemsRowData : IScrollElementData
	{
		public const int maxItemsCount = 3;
		public List<PhotoItemData> photoItemsData;
		public Action<PhotoItemData, PhotoItemsRowData> onClick;
		/// <summary>
		/// -1 means no photo in this row is chosen, and ClearChosenPhotoIndex sets it back to -1.
		/// </summary>
		int _chosenPhotoIndex = -1;

		public PhotoItemsRowData(List<PhotoItemData> data)
		{
			this.photoItemsData = data;
		}
		public override string type
		{
			get
			{
				return "PhotoItemsRow";
			}
		}
		public void ClearChosenPhotoIndex()
		{
			_chosenPhotoIndex = -1;
		}

		public int GetChosenPhotoIndex()
		{
			return _chosenPhotoIndex;
		}

		public void ChangeChosenPhotoIndex(int chosenIndex)
		{
			_chosenPhotoIndex = chosenIndex;
		}
	}
}
