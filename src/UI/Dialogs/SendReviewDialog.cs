/*
 * Collects a text review and sends it with the rating passed as the show parameter. It then marks
 * the rate-us prompt as not to be shown again, opens a thanks dialog and hides itself.
 */
using System.Collections;
using Mellemex.Utils;
using System;
using UnityEngine;
using Kiss.Network;

namespace Kiss.UI.Dialogs
{
	[DialogResource("SendReviewDlg", typeof(SendReviewDialogView))]
	public class SendReviewDialog : ADialog<SendReviewDialogView>
	{

        private int rating;

        public SendReviewDialog()
		{
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));
            // Convert.ToInt32 turns a null parameter into 0 and throws on a non-numeric string.
            rating = Convert.ToInt32(parameter);
		}

		#region PublicFunctions
		public void SendReview(string review)
		{
            SendFeedbackRequest requestParams = new SendFeedbackRequest();
            requestParams.message = review;
            requestParams.rating = rating;
            // The request is fired without waiting for its result, so the thanks dialog shows
            // whether or not the request succeeds.
            _game.backendConnection.SendServerRequestAsync<SendFeedbackRequest, Newtonsoft.Json.Linq.JObject>(requestParams);

            PlayerPrefs.SetInt(PlayerPrefsKeys.rateUsDontShow, 1);

            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<ThanksForReviewDialog>();
			_view.Hide();
		}
		#endregion
	}
}
