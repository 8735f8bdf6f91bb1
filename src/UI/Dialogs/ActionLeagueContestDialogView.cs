/*
 * View for the contest promo dialog: Initialize wires the main button to raise onClicked and every
 * back button to raise onClickedBack, and the dialog subscribes to both events in OnShow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.ActionLeague;
using Kiss.UI.ActionLeague;
using Kiss.UI.Common;
using Kiss.UI.Room;
using Kiss.Utils;
using Kiss.Config;

namespace Kiss.UI.Dialogs
{
	public class ActionLeagueContestDialogView : AnimatedAppearDialogView<ActionLeagueContestDialog>
	{
		[Header("Controls")]
		[SerializeField] private Button _button;
		[SerializeField] private Button[] _buttonsBack;

		public event Action onClicked;
		public event Action onClickedBack;

		public void Initialize()
		{
			// Listeners are removed before being added so that calling Initialize on each show
			// does not stack handlers and fire the events several times.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(() => onClicked.Dispatch());

			foreach(var buttonBack in _buttonsBack)
			{
				buttonBack.onClick.RemoveAllListeners();
				buttonBack.onClick.AddListener(() => onClickedBack.Dispatch());
			}
		}

		private void OnDestroy()
		{
			foreach(var buttonBack in _buttonsBack)
			{
				buttonBack.onClick.RemoveAllListeners();
			}
		}
	}
}
