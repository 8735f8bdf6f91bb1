/*
 * Shown when a social network connection fails. A ShowParameters argument supplies the description
 * text and a callback. When the player chooses another network, the dialog opens the authorization
 * screen behind the loading screen and then invokes that callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Mellemex.Socnet;
using Kiss.Stats;
using Kiss.UI.Room;
using Kiss.Network;

using Mellemex.Utils;
using Kiss.Utils;
using Kiss.InGameNotification;

namespace Kiss.UI.Dialogs
{
	[DialogResource("SocnetConnectionErrorDlg", typeof(SocnetConnectionErrorDialogView))]
	public class SocnetConnectionErrorDialog : ADialog<SocnetConnectionErrorDialogView>
	{
		private Action _onChooseOtherSocnet;

		public class ShowParameters
		{
			public string description;
			public Action onChooseOtherSocnet;
		}

		public void ChooseOtherSocnet()
		{
			var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<Kiss.UI.Authorization.AuthorizationScreen>);
			LoadingScreen.instance.Show(task);
			if (_onChooseOtherSocnet != null)
				_onChooseOtherSocnet();
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));

			// Any other parameter, including null, clears the callback from an earlier show so it
			// won't run again.
			if (parameter != null && parameter is ShowParameters)
			{
				var parameters = parameter as ShowParameters;
				_view.SetDescriptionText(parameters.description);
				_onChooseOtherSocnet = parameters.onChooseOtherSocnet;
			}
			else
			{
				_onChooseOtherSocnet = null;
			}
		}
	}
}
