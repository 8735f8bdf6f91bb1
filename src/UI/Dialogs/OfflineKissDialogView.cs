/*
 * Shows both avatars, a countdown, Yes/No buttons, and arrows marking answers: right arrows for
 * the local player, left for the other user. When both say Yes, CheckKiss shows the kiss image and
 * closes after 1 s. Any other pair of answers also closes after 1 s. A local No closes after 1 s
 * without waiting. A coroutine closes the dialog when time runs out.
 */
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.UI.CoinsStore;
using Kiss.Utils;
using Kiss.UI.PlayerProfile;
using System.Collections;
using System;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Room;
using Kiss.Stats;
using Kiss.Basic;

namespace Kiss.UI.Dialogs
{
    public class OfflineKissDialogView : AnimatedAppearDialogView<OfflineKissDialog>
    {
        [SerializeField]
        GameObject _yesAnswerArrowRight = null;
        [SerializeField]
        GameObject _noAnswerArrowRight = null;
        [SerializeField]
        GameObject _yesAnswerArrowLeft = null;
        [SerializeField]
        GameObject _noAnswerArrowLeft = null;
        [SerializeField]
        GameObject _kissImage = null;
        [SerializeField]
        PlayerAvatar _userAvatar = null;
        [SerializeField]
        PlayerAvatar _myAvatar = null;
        [SerializeField]
        Timer _timer = null;
        [SerializeField]
        GameObject _buttonsPanels;

        Profile _userProfile;
        Coroutine _timerCoroutine;

        const float _hideDelayTime = 1f;
        /// <summary>
        /// Used as the countdown if Initialize was not called before OnShow.
        /// </summary>
        float _time = 5f;
        PlayerAnswer _youAnswer = PlayerAnswer.Nothing;
        PlayerAnswer _userAnswer = PlayerAnswer.Nothing;

        public OfflineKissDialogView() { }

        public void Initialize(Profile userProfile, int time)
        {
            UserPhoto photo = null;
            _userProfile = userProfile;
            // The countdown is 3.75 s shorter than the timeout given; a timeout of 10 gives 6.25
            // s.
            _time = time - 3.75f;
            if(_userProfile != null && _userProfile.photo != null)
            {
                _userAvatar.LoadAvatar(_userProfile.photo);
            }
            // The local player's photo comes from read-only player stats. The avatar is left
            // unchanged when there is no profile or photo.
            if(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>
                .readOnly.profile != null)
            {
                photo = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>
                    .readOnly.profile.photo;
            }
            if (photo != null)
            {
                _myAvatar.LoadAvatar(photo);
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            // Stops an older countdown so it cannot close a later showing early.
            if(_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
            }
            _timerCoroutine = StartCoroutine(CompleteTimer());
            // Uses the same duration the coroutine waits, so the display and the close agree.
            _timer.endTime = DateTime.Now.AddSeconds(_time);
        }

        public void OnUserAnswer(PlayerAnswer answer)
        {
            // Any answer other than Yes shows the No arrow.
            if (answer == PlayerAnswer.Yes)
            {
                _yesAnswerArrowLeft.SetActive(true);
            }
            else
            {
                _noAnswerArrowLeft.SetActive(true);
            }
            _userAnswer = answer;
            CheckKiss();
        }

        public void ClickOnMyAvatar()
        {
            _model.GoToMyProfile();
        }

        public void ClickOnUserAvatar()
        {
            _model.OpenUserProfile(_userProfile);
        }

        public void OnYesClick()
        {
            _youAnswer = PlayerAnswer.Yes;
            _model.AnswerMePlayer(PlayerAnswer.Yes, _userProfile);
            _yesAnswerArrowRight.SetActive(true);
            _buttonsPanels.SetActive(false);
            // The other user may have answered first, so the pair is checked here too.
            CheckKiss();
        }

        public void OnNoClick()
        {
            // A local No ends the exchange whatever the other user answers.
            HideTimer();
            _youAnswer = PlayerAnswer.No;
            _noAnswerArrowRight.SetActive(true);
            _model.AnswerMePlayer(PlayerAnswer.No, _userProfile);
            _buttonsPanels.SetActive(false);

            HideWithDelay();
        }

        void HideWithDelay()
        {
            // Invoke calls the Hide method by name after the 1 s delay.
            Invoke("Hide", _hideDelayTime);
        }

        void CheckKiss()
        {
            if (_youAnswer == PlayerAnswer.Yes && _userAnswer == PlayerAnswer.Yes)
            {
                HideTimer();
                _kissImage.SetActive(true);
                HideWithDelay();
            }
            else if (_youAnswer != PlayerAnswer.Nothing && _userAnswer != PlayerAnswer.Nothing)
            {
                HideWithDelay();
                HideTimer();
            }
        }

        IEnumerator CompleteTimer()
        {
            // Closes when time runs out, whatever answers were given.
            yield return new WaitForSeconds(_time);
            Hide();
            _timerCoroutine = null;
        }

        void HideTimer()
        {
            _timer.gameObject.SetActive(false);
        }
    }
}
