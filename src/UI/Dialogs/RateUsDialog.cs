/*
 * Asks the player for a star rating and routes the answer. CheckDlg stores the show time and opens
 * the dialog after a 5-second delay, but only when CanShow passes. The view stores the chosen
 * stars in the model, lights that many star images and reveals a second state, and Review sends a
 * rating of 5 or more to the store page while lower ratings open SendReviewDialog with the star
 * count. DontShowAgain sets a local flag, reports the popup to the backend and hides the dialog.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Stats;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("RateUsDlg", typeof(RateUsDialogView))]
    public class RateUsDialog : ADialog<RateUsDialogView>
    {
        private const int _minKissesForShow = 10;
        /// <summary>
        /// In seconds, matching the Unix time differences computed in CanShow.
        /// </summary>
        private const int _cooldown = 86400; //24 hours
        private const uint _goodRate = 5;
        private const float _showingDelay = 5.0f;

        private int _userStarsReview;

        public static void CheckDlg()
        {
            if(CanShow())
            {
                // The show time is stored before the delayed show starts, so a CheckDlg call
                // during the 5-second wait already falls inside the cooldown and starts no second
                // dialog.
                PlayerPrefs.SetInt(PlayerPrefsKeys.rateUsShowedDate, (int) Kiss.Utils.Extensions.GetUnixTime());
                CoroutinesHost.StartCoroutine(ShowRateUsDialogWithDelay());
            }
        }

        public void SetUserRating(int stars)
        {
            _userStarsReview = stars;
        }

        public void Review()
        {
            // Ratings of 5 or more open the store page; anything lower, including 0 when no star
            // was picked, opens SendReviewDialog.
            if(_userStarsReview >= _goodRate)
            {
                Application.OpenURL(SingletonMonoBehaviour<GameConfig>.instance.GetStoreUrl());
            }
            else
            {
                SingletonMonoBehaviour<UIManager>.instance.ShowDialog<SendReviewDialog>(_userStarsReview);
            }

            _view.Hide();
        }

        public void DontShowAgain()
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.rateUsDontShow, 1);
            var request = new ShownPopupSaveRequest {popup = PopupType.rateUs};
            // The dialog hides right after sending, without waiting for the reply.
            _game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, JObject>(request, null);
            _view.Hide();
        }

        private static bool CanShow()
        {
            // A null profile does not block the dialog; only a loaded profile with fewer than 10
            // kisses does.
            if(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null &&
               ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.kissesCount < _minKissesForShow)
            {
                return false;
            }

            if(PlayerPrefs.GetInt(PlayerPrefsKeys.rateUsDontShow, 0) == 1)
            {
                return false;
            }

            // With no stored show time there is no cooldown. Example: a show stored at Unix time
            // 1000 and a check at 50000 give 49000, under 86400, so the dialog stays hidden.
            if(PlayerPrefs.HasKey(PlayerPrefsKeys.rateUsShowedDate) &&
               (int) Kiss.Utils.Extensions.GetUnixTime() - PlayerPrefs.GetInt(PlayerPrefsKeys.rateUsShowedDate) < _cooldown)
            {
                return false;
            }

            return true;
        }

        private static IEnumerator ShowRateUsDialogWithDelay()
        {
            yield return new WaitForSeconds(_showingDelay);
            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<RateUsDialog>();
        }
    }

    public class RateUsDialogView : AnimatedAppearDialogView<RateUsDialog>
    {
        [SerializeField] private ImageEx[] _starButtonImg;
        [SerializeField] private Animator _stateBAnimator;
        [SerializeField] private SpriteRef _activeStarSprite;
        [SerializeField] private SpriteRef _normalStarSprite;

        /// <summary>
        /// The amount comes from the pressed star button and is both stored in the model and used
        /// to redraw the stars.
        /// </summary>
        public void OnRatePressed(int amount)
        {
            _model.SetUserRating(amount);
            ChangeSpritesOnStars(amount);
            _stateBAnimator.SetBool("visible", true);
        }

        public void OnDontShowAgainPressed()
        {
            _model.DontShowAgain();
        }

        public void OnGiveReviewPressed()
        {
            _model.Review();
        }

        public void OnLaterPressed()
        {
            Hide();
        }

        private void ChangeSpritesOnStars(int amount)
        {
            // Images with an index below amount get the active sprite and the rest the normal one;
            // with five images, amount 3 lights indices 0 to 2 and resets 3 and 4, so a lower pick
            // dims stars lit earlier.
            for(var i = 0; i < _starButtonImg.Length; i++)
            {
                if(i < amount)
                {
                    _starButtonImg[i].sprite = _activeStarSprite;
                }
                else
                {
                    _starButtonImg[i].sprite = _normalStarSprite;
                }
            }
        }
    }
}
