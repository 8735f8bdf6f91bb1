/*
 * Help dialog about stars. It bypasses the dialog queue and adds no behavior beyond its base
 * class.
 */
using Mellemex.Utils;
using Kiss.Albums;
using Kiss.Network;
using UnityEngine.UI;
using Kiss.Stats;
using Kiss.UI.Effects;
using Kiss.Config;
using Kiss.Statistics;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("StarsHelpDlg", typeof(StarsHelpDialogView))]
	public class StarsHelpDialog : ADialogWithStatistics<StarsHelpDialogView>
	{
		public override bool queued
		{
			get
			{
				return false;
			}
		}
	}
}
