/*
 * View for the connection error. Its button asks the dialog to switch to another social network
 * and then hides the view. The description is filled only in debug builds.
 */
using UnityEngine;
using Kiss;
using System.Runtime.Serialization.Formatters.Binary;
using Kiss.UI.Dialogs;
using Kiss.UI.Room;
using Kiss.Config;
using Mellemex.Socnet;
using Kiss.Stats;
using Kiss.UI.Authorization;
using Kiss.Network;
using Kiss.Statistics;

using Mellemex.Utils;
using Kiss.Utils;
using Kiss.InGameNotification;
using UnityEngine.UI;


namespace Kiss.UI.Dialogs
{
	public class SocnetConnectionErrorDialogView : AnimatedAppearDialogView<SocnetConnectionErrorDialog>
	{
		[SerializeField]
		private Text _description;

		public void OnChooseOtherPressed()
		{
			_model.ChooseOtherSocnet();
			Hide();
		}

		public void SetDescriptionText(string text)
		{
			// In release builds the label is hidden instead of filled, so the passed text is not
			// displayed there.
			if (Debug.isDebugBuild)
			{
				_description.text = text;
			}
			else
			{
				_description.gameObject.SetActive(false);
			}
		}
	}
}
