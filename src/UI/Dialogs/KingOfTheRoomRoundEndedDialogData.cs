/*
 * Show parameter for the round-ended dialog. Its properties are set only by the constructor, and
 * the dialog invokes OnClose when it hides.
 */
using System;
using Kiss.Basic;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	public class KingOfTheRoomRoundEndedDialogData
	{
		public KingOfTheRoomRoundEndedDialogData(UserPhoto userPhoto, string name, Gender gender, int scores, Action onClose)
		{
			UserPhoto = userPhoto;
			Scores = scores;
			Name = name;
			UserGender = gender;
			OnClose = onClose;
		}

		public UserPhoto UserPhoto { get; private set; }
		public int Scores { get; private set; }
		public string Name { get; private set; }
		public Gender UserGender { get; private set; }
		public Action OnClose { get; private set; }
	}
}
