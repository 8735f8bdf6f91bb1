/*
 * Exposes the two merge choices to UI buttons and forwards each one unchanged to the dialog model.
 */
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;
using Kiss.Network;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
	public class MergeConflictDialogView : AnimatedAppearDialogView<MergeConflictDialog>
	{
		public void ShowMergeConfirmDialog()
		{
			_model.ShowMergeConfirmDialog();
		}

		public void CancelMerging()
		{
			_model.CancelMerge();
		}
	}
}
