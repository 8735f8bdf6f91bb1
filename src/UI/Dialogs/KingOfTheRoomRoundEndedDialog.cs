/*
 * Round-ended dialog model. OnShow checks its parameter and copies it into the properties the view
 * reads, then returns the base show routine. A missing or wrongly typed parameter logs an error
 * and returns null, so the base show routine never runs. OnHide calls the stored close callback
 * before the base hide.
 */
using System;
using System.Collections;
using Kiss.Basic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	[DialogResource("KingOfTheRoomRoundEndedDlg", typeof(KingOfTheRoomRoundEndedDialogView))]
	public class KingOfTheRoomRoundEndedDialog: ADialog<KingOfTheRoomRoundEndedDialogView>
	{
		private Action _onClose;

		public int Scores { get; private set; }
		public UserPhoto UserPhoto { get; private set; }
		public string Name { get; private set; }
		public Gender UserGender { get; private set; }

		/// <summary>
		/// This method has no yield, so the checks and copies run when it is called, before the
		/// returned routine is iterated.
		/// </summary>
		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			if (parameter == null)
			{
				Debug.LogError("Missing parameter");
				return null;
			}
			KingOfTheRoomRoundEndedDialogData data = parameter as KingOfTheRoomRoundEndedDialogData;
			if (data == null)
			{
				Debug.LogError("Error typecasting parameter");
				return null;
			}
			
			Scores = data.Scores;
			UserPhoto = data.UserPhoto;
			Name = data.Name;
			UserGender = data.UserGender;
			_onClose = data.OnClose;

			return base.OnShow(state, parameter);
		}
		
		public override void OnHide()
		{
			// A null callback, as the data constructor allows, is skipped.
			if (_onClose != null)
				_onClose();

			base.OnHide();
		}
	}
}
