/*
 * Dialog model for picking a clan emblem. It is never queued, and after the base show it
 * initializes the view only when the parameter is ClanEmblemChoosingData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.UI.Clans;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("ClanEmblemChoosingDlg", typeof(ClanEmblemChoosingDialogView))]
	public class ClanEmblemChoosingDialog : ADialogWithStatistics<ClanEmblemChoosingDialogView>
	{
		public override bool queued
		{
			get { return false; }
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));
			var clanEmblemChoosingData = parameter as ClanEmblemChoosingData;
			if (clanEmblemChoosingData != null)
			{
				_view.Initialize(clanEmblemChoosingData);
			}
		}
	}
	
	/// <summary>
	/// The view reads only the free list and the callback; a null onButtonPressed makes the confirm
	/// button simply close the dialog.
	/// </summary>
	public class ClanEmblemChoosingData
	{
		public List<EmblemData> FreeEmblemsForChoosing;
		public List<EmblemData> RewardedEmblemsForChoosing;
		public Action<EmblemData> onButtonPressed;
	}
}
