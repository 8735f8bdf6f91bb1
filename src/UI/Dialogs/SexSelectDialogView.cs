/*
 * View with male, female and exit buttons that forward to the dialog. The close button is shown
 * only when the current social network isn't the mobile-device one.
 */
using Mellemex.Socnet;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	public class SexSelectDialogView : AnimatedAppearDialogView<SexSelectDialog>
	{
		#region SerializedFields
		[SerializeField]
		private GameObject _closeBtn;
		#endregion

		#region PublicFunctions
        public override void OnShow()
        {
            _closeBtn.SetActive(SocialNetwork.instance.currentSocnet != SocnetType.MobileDevice);
			base.OnShow();
        }
		public void OnMaleButtonPressed()
		{
			_model.SendSelectedSex(Mellemex.Utils.Gender.Male);
		}

		public void OnFemaleButtonPressed()
		{
            _model.SendSelectedSex(Mellemex.Utils.Gender.Female);
		}

		public void OnExitButtonPressed()
		{
			_model.Logout();
		}
		#endregion
	}
}
