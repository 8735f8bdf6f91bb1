/*
 * Fills the kicked dialog with the kicker and the local player: message, avatars, names with ages,
 * and the save price. It runs a countdown from the config's kick delay that hides the dialog when
 * it reaches zero. Pressing save calls the model's SaveFromKick, hides the view and stops the
 * countdown. SetKicked stops any earlier countdown before starting a new one, so at most one runs
 * from this view.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class YouKickedDialogView : AnimatedAppearDialogView<YouKickedDialog>
    {
        [SerializeField]
        private Text _text = null;
        [SerializeField]
        private Text _timer = null;
        [SerializeField]
        private Text _buttonText = null;
        [SerializeField]
        private Text _saveCostText = null;
        [Header("Sender")]
        [SerializeField]
        private PlayerAvatar _senderAvatar = null;
        [SerializeField]
        private Text _senderName = null;
        [Header("Receiver")]
        [SerializeField]
        private PlayerAvatar _receiverAvatar = null;
        [SerializeField]
        private Text _receiverName = null;

        /// <summary>
        /// This is the handle of the running countdown, kept so it can be stopped on save or on a
        /// repeated SetKicked. It is reset to null when the countdown finishes normally.
        /// </summary>
        private Coroutine _timerCoroutine;

        public void OnSavePressed()
        {
            _model.SaveFromKick();
            Hide();
            if (_timerCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_timerCoroutine);
            }
        }

        public void SetKicked(ProfileReadOnly sender)
        {
            // Both keys share the same default text; only the localization key differs by the
            // kicker's gender.
            string text = sender.gender == Gender.Male ? 
                LocalizationData.instance.GetString("kicked_you_male", "{name} kicked you") : LocalizationData.instance.GetString("kicked_you_female", "{name} kicked you");

            _text.text = text.Replace("{name}", sender.firstName);

			int saveCost = SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice;
            _saveCostText.text = saveCost.ToString();

			BlackListReadOnly blackList = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList;
			// A blacklisted kicker gets a reset avatar instead of their photo.
			if (blackList != null && blackList.IsPlayerInBlackList(sender.userId))
			{
				_senderAvatar.Reset();
			}
			else
			{
				_senderAvatar.LoadAvatar(sender.photo);
			}
			// Age 0 counts as unknown and is left out, giving "first name, 25" or just "first
			// name".
			string age = sender.age == 0 ? string.Empty : ", " + sender.age;
            _senderName.text = sender.firstName + age;

            ProfileReadOnly receiver = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile;
			if (blackList != null && receiver != null && blackList.IsPlayerInBlackList(receiver.userId))
			{
				_senderAvatar.Reset();
			}
			else if (receiver != null)
            {
                _receiverAvatar.LoadAvatar(receiver.photo);
			}
            // A missing local profile yields an empty name with no age.
            int receiverAge = receiver == null ? 0 : receiver.age;
            string receiverAgeStr = receiverAge == 0 ? string.Empty : ", " + receiverAge;
			_receiverName.text = (receiver == null ? string.Empty : receiver.firstName) + receiverAgeStr;

			if (_timerCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_timerCoroutine);
            }
            _timerCoroutine = CoroutinesHost.StartCoroutine(TimerLoop());
        }

        /// <summary>
        /// Counts down in 0.2 second steps and shows the remaining time rounded up to whole
        /// seconds. For example, 2.8 seconds left displays 3. When time drops to zero or below, the
        /// view hides and the handle is cleared.
        /// </summary>
        private IEnumerator TimerLoop()
        {
            float step = 0.2f;
            float time = SingletonMonoBehaviour<GameConfig>.instance.kickDelay;

            while (time > 0)
            {
                if (_timer != null)
                {
                    _timer.text = Mathf.CeilToInt(time).ToString();
                }
                else
                {
                    // If the label is gone the loop ends here without hiding the view or clearing
                    // the handle.
                    yield break;
                }
                time -= step;
                yield return new WaitForSeconds(step);
            }

            Hide();
            _timerCoroutine = null;
        }
    }
}
