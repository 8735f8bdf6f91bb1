/*
 * Sizes and fills the subtask gifts list. SetRowsData turns the gift rows into scroll elements,
 * passes them to the VerticalScroller, and then picks a layout by row count. Up to three rows, the
 * list is exactly as tall as its rows. With four or more rows, it shows three and a half rows, and
 * a gradient overlay is turned on.
 */
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Network;
using Kiss.Basic;

namespace Kiss.UI.Dialogs {
	public class SubtaskGiftsDialogView : AnimatedAppearDialogView<SubtaskGiftsDialog> {
		
		[SerializeField]
		private GameObject _scrollRect;
        [SerializeField]
        private ImageEx _gradientImage;

        private VerticalScroller _verticalScroller;
        private LayoutElement _scrollRectLayoutElement;
        private List<IScrollElementData> _rowsData;

        /// <summary>
        /// Height of one row in layout units; both height rules are multiples of it.
        /// </summary>
        private float _oneRowHeight = 125f;

        /// <summary>
        /// The scroller and layout element are looked up on the scroll object once here, so Setup
        /// can be called only after Awake.
        /// </summary>
        void Awake() {
            base.Awake();

            _verticalScroller = _scrollRect.GetComponent<VerticalScroller>();
            _scrollRectLayoutElement = _scrollRect.GetComponent<LayoutElement>();
        }

        public void SetRowsData(List<GiftItemsRowData> data) {
            _rowsData = data.Select(rowData => (IScrollElementData)rowData).ToList();

            Setup();
        }

        void Setup() {
            _verticalScroller.SetData(_rowsData);

            // Example: 2 rows give a height of 250 with no gradient; 6 rows give 437.5, so half a
            // row peeks out, with the gradient on.
            if (_rowsData.Count < 4) {
                SetupShortStyle();
            }
            else {
                SetupLongStyle();
            }
        }

        void SetupShortStyle() {
            _scrollRectLayoutElement.preferredHeight = _oneRowHeight * _rowsData.Count;
            _gradientImage.gameObject.SetActive(false);
        }

        void SetupLongStyle() {
            _scrollRectLayoutElement.preferredHeight = _oneRowHeight * 3.5f;
            _gradientImage.gameObject.SetActive(true);
        }
    }
}
