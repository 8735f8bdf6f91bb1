/*
 * View for the stars help dialog, with no behavior beyond its animated base.
 */
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	public class StarsHelpDialogView : AnimatedAppearDialogView<StarsHelpDialog>
	{
	}
}
