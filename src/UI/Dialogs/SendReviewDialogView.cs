/*
 * View for the review dialog. The send button passes the input text to the dialog unless the field
 * is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class SendReviewDialogView : AnimatedAppearDialogView<SendReviewDialog>
	{
		#region SerializedFields
		[SerializeField]
		private InputField _inputField;

		#endregion

		#region PublicFunctions
		public void OnSendPressed()
		{
			if (_inputField.text == string.Empty)
				return;
			
			_model.SendReview(_inputField.text);
		}

		#endregion
	}
}
