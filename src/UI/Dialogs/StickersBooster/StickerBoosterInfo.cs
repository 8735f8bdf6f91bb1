/*
 * Popup that shows a booster's name and lists its stickers in rows of five, with a separator
 * between rows, then opens at the given rect. Rows and separators already under the layout are
 * hidden and reused in order. New ones are cloned from the samples only when the reused ones run
 * out, so repeated shows don't grow the hierarchy past the largest list shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using Kiss.Config;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs.StickersBooster
{
	public class StickerBoosterInfo : PopupWithArrow
	{
		#region SerializedFields
		[SerializeField]
		private Text _name;

		[SerializeField]
		private VerticalLayoutGroup _stickers;
		[SerializeField]
		private HorizontalLayoutGroup _stickersRowSample;
		[SerializeField]
		private ImageEx _separatorSample;
		#endregion

		#region Public Functions
        public void Show(Rect rect, string name, IEnumerable<int> stickers)
		{            
            _name.text = name;
            List<HorizontalLayoutGroup> inactiveStickersRows = new List<HorizontalLayoutGroup>();
            List<ImageEx> inactiveStickersSeparators = new List<ImageEx>();

            // Any child without a HorizontalLayoutGroup is treated as a separator.
            foreach (Transform item in _stickers.transform)
            {
                var stickerRow = item.GetComponent<HorizontalLayoutGroup>();
                if (stickerRow != null)
                {
                    inactiveStickersRows.Add(stickerRow);
                }
                else
                {
                    inactiveStickersSeparators.Add(item.GetComponent<ImageEx>());
                }
                item.gameObject.SetActive(false);
            }

            List<int> fullStickerList = stickers.ToList();
            // Each pass builds one row from stickers i to i+4. For example, 12 stickers give rows
            // at i = 0, 5 and 10 with two separators, and the last row shows only two holders.
            for (int i = 0; i < fullStickerList.Count; i += 5)
            {
                // Separators go only between rows, never before the first.
                if (i != 0)
                {
                    if (inactiveStickersSeparators.Count > 0)
                    {
                        inactiveStickersSeparators[0].gameObject.SetActive(true);
                        // SetAsLastSibling moves the reused object after everything placed so far,
                        // which keeps the visible order row, separator, row.
                        inactiveStickersSeparators[0].transform.SetAsLastSibling();
                        inactiveStickersSeparators.RemoveAt(0);
                    }
                    else
                    {
						// A clone created with the layout as parent is appended as its last child,
						// matching the order of reused items.
						GameObject.Instantiate(_separatorSample.gameObject, _stickers.transform);
                    }
                }

                HorizontalLayoutGroup stickerRow;
                if (inactiveStickersRows.Count > 0)
                {
                    stickerRow = inactiveStickersRows[0];
                    inactiveStickersRows.RemoveAt(0);
                    stickerRow.gameObject.SetActive(true);
                    stickerRow.transform.SetAsLastSibling();
                }
                else
                {
					stickerRow = GameObject.Instantiate(_stickersRowSample.gameObject, _stickers.transform).GetComponent<HorizontalLayoutGroup>();
                }

                for (int j = 0; j < 5; j++)
                {
                    // GetChild throws if the row has fewer than five children, so both the sample
                    // and the reused rows need five holders.
                    Transform stickerHolder = stickerRow.transform.GetChild(j);
                    if ((j + i) < fullStickerList.Count)
                    {
                        stickerHolder.gameObject.SetActive(true);
                        var img = stickerHolder.GetComponent<RemoteRawImage>();
                        if (img != null)
                        {
                            // Holders without a RemoteRawImage are still shown but load no icon.
                            img.Load(SingletonMonoBehaviour<GameConfig>.instance.albums.GetStickerIconURL(fullStickerList[i + j]));
                        }
                    }
                    else
                    {
                        stickerHolder.gameObject.SetActive(false);
                    }
                }
            }

            Show(rect);
        }
		#endregion
	}
}
