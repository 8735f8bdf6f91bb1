/*
 * Shows the gifts attached to a subtask as a scrolling list of rows. On show, it takes the Subtask
 * passed as the parameter, splits its gift ids into rows of up to three, and hands the rows to the
 * view. Only a Subtask parameter fills the rows and completes the progress state.
 */
using Mellemex.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Network;
using System.Collections.Generic;
using Kiss.Player;

namespace Kiss.UI.Dialogs {
	[DialogResource("SubtaskGiftsDialog", typeof(SubtaskGiftsDialogView))]
	public class SubtaskGiftsDialog : ADialogWithStatistics<SubtaskGiftsDialogView> {

        /// <summary>
        /// Returning false means this dialog does not wait in the dialog queue.
        /// </summary>
        public override bool queued {
            get { return false; }
        }

		public override IEnumerator OnShow(ProgressState state, object parameter = null) {
			base.OnShow(state, parameter);

            if (parameter is Subtask) {
                var subtask = parameter as Subtask;
                var rowDatas = GenerateRowsData(subtask.giftIds);
                _view.SetRowsData(rowDatas);

                state.Complete();
            }
            yield break;
        }

        /// <summary>
        /// Cuts the ids into consecutive groups of three in their original order. With 7 ids: the
        /// first 3 fill a row, the 4th closes that row and opens a new one with index 1, and the
        /// 7th does the same, giving rows of 3, 3 and 1. An empty list gives no rows.
        /// </summary>
        private List<GiftItemsRowData> GenerateRowsData(List<uint> giftIds) {
            var index = 0;
            var datas = new List<GiftItemsRowData>();
            var ids = new List<uint>();

            foreach (var id in giftIds) {
                if (index < 3) {
                    ids.Add(id);
                    index++;
                }
                else {
                    datas.Add(new GiftItemsRowData(ids));
                    ids = new List<uint>();
                    ids.Add(id);

                    index = 1;
                }
            }

            // Keeps the last partly filled row.
            if (ids.Count > 0) {
                datas.Add(new GiftItemsRowData(ids));
            }
            return datas;
        }
    }
}
