/*
 * View that shows the round result: the scores in short form, the winner's avatar, and the name
 * followed by a localized phrase. Female selects the queen phrase; any other gender selects the
 * king phrase.
 */
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class KingOfTheRoomRoundEndedDialogView : AutoHideAnimatedAppearDialogView<KingOfTheRoomRoundEndedDialog>
	{
		[SerializeField] private PlayerAvatar _avatar = null;
		[SerializeField] private Text _scoresText = null;
		[SerializeField] private Text _nameText = null;

		public override void OnShow()
		{
			base.OnShow();
			// Scores are cast to ulong because the short-format helper is called on that type.
			_scoresText.text = ((ulong)_model.Scores).ToStringShort();
			_avatar.LoadAvatar(_model.UserPhoto);
			string gender = (_model.UserGender == Mellemex.Utils.Gender.Female) 
				? LocalizationData.instance.GetString("unity_kotr_female", "became the queen of the room")
				: LocalizationData.instance.GetString("unity_kotr_male", "became the king of the room");
			_nameText.text = _model.Name + " " + gender;
		}
	}
}
