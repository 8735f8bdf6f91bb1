/*
 * Declares the model of the league kisses-limit dialog, tied to its view, with no members of its
 * own.
 */
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("KissesLimitForLeagueDlg", typeof(KissesLimitForLeagueDialogView))]
	public class KissesLimitForLeagueDialog : ADialogWithStatistics<KissesLimitForLeagueDialogView>
	{
	}
}
