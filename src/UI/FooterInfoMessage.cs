/*
 * Shows a coloured footer bar with a message, positive or negative, either until it is tapped or
 * Hide is called, or for a limited time. ShowTemporally runs a coroutine that sets the bar and
 * then calls Hide after a delay, and starting it stops any earlier timer. Hiding clears the
 * colours and text to transparent and empty, turns off raycasts so the bar no longer takes taps,
 * and raises onFooterHide. ShowAccordingError turns a settings error type into localized text and
 * shows it for the default time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Kiss.Config;

namespace Kiss.UI
{
    public class FooterInfoMessage : MonoBehaviour
    {
        [SerializeField]
        private ImageEx _errorField;
        [SerializeField]
        private Text _errorText;

        [SerializeField]
        private Color _negativeColorBg;
        [SerializeField]
        private Color _positiveColorBg;
        [SerializeField]
        private Color _negativeColorTxt;
        [SerializeField]
        private Color _positiveColorTxt;

        /// <summary>
        /// Raised on every Hide, including the one at the end of a timed message.
        /// </summary>
        public Action onFooterHide;

        /// <summary>
        /// Default display time in seconds for ShowTemporally.
        /// </summary>
        private const float _timeToHide = 3;
        /// <summary>
        /// Lowest age quoted in the age messages.
        /// </summary>
        private const int _physicallyMinAge = 4;

        /// <summary>
        /// Stops no coroutine, so a running timed message still calls Hide when its time ends.
        /// </summary>
        public void Show(FooterInfoType type, string message)
        {
            // Enabling raycasts lets a tap reach OnFieldPress, which hides the bar.
            _errorField.raycastTarget = true;
            if (type == FooterInfoType.positive)
                SetField(_positiveColorBg, _positiveColorTxt, message);
            else
                SetField(_negativeColorBg, _negativeColorTxt, message);
        }

        public void Hide()
        {
            _errorField.raycastTarget = false;
            SetField(Color.clear, Color.clear, string.Empty);
            if (onFooterHide != null)
                onFooterHide();
        }

        public void ShowTemporally(FooterInfoType type, string message, float timeToHide = _timeToHide)
        {
            // Stops an earlier timer so it cannot hide the new message before its own time.
            StopAllCoroutines();
            _errorField.raycastTarget = true;
            StartCoroutine(type == FooterInfoType.positive
                ? ShowErrorField(_positiveColorBg, _positiveColorTxt, message, timeToHide)
                : ShowErrorField(_negativeColorBg, _negativeColorTxt, message, timeToHide));
        }

        public void ShowAccordingError(SettingsErrorType errorType)
        {
            // Values not listed below keep these defaults and show an empty positive message.
            FooterInfoType type = FooterInfoType.positive;
            string txt = string.Empty;
            switch (errorType)
            {
                case SettingsErrorType.none:
                    type = FooterInfoType.positive;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("settings_save_ok", "Save successfull");
                    break;
                case SettingsErrorType.nameOther:
                    type = FooterInfoType.negative;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("settings_incorrect_name", "Incorrectly entered name!");
                    break;
                case SettingsErrorType.nameLength:
                    type = FooterInfoType.negative;
                    // The {value} placeholder is filled with the configured maximum name length.
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_settings_incorrect_name_length", "The name can not be longer than {value} characters").Replace("{value}", GameConfig.instance.maxNameLength.ToString());
                    break;
                case SettingsErrorType.cantYounger:
                    type = FooterInfoType.negative;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_settings_incorrect_age", "You can not set an age less than {value} years").Replace("{value}", GameConfig.instance.adultAge.ToString());
                    break;
                case SettingsErrorType.cantBaby:
                    type = FooterInfoType.negative;
                    // Uses the same text as cantYounger, filled with the minimum age 4 in place of
                    // the adult age.
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_settings_incorrect_age", "You can not set an age less than {value} years").Replace("{value}", _physicallyMinAge.ToString());
                    break;
                case SettingsErrorType.cantOlder:
                    type = FooterInfoType.negative;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_settings_incorrect_age_extended", "You can not set an age less than {min} or more than {max} years")
                    .Replace("{min}", _physicallyMinAge.ToString())
                    .Replace("{max}", (GameConfig.instance.adultAge - 1).ToString());
                    break;
                case SettingsErrorType.other:
                    type = FooterInfoType.negative;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_settings_incorrect_other", "Saving profile error, please try later");
                    break;
                case SettingsErrorType.photoReject:
                    type = FooterInfoType.negative;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_photo_incorrect", "Invalid photo, try again");
                    break;
                case SettingsErrorType.photoLimit:
                    type = FooterInfoType.negative;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_photo_limit", "You have reached all available photo upload attempts");
                    break;
                case SettingsErrorType.photoSuccess:
                    type = FooterInfoType.positive;
                    txt = Kiss.Utils.LocalizationData.instance.GetString("unity_photo_success", "Photo successfully updated");
                    break;
            }
            ShowTemporally(type, txt);
        }

        public void OnFieldPress()
        {
            Hide();
        }

        private void SetField(Color colorBg, Color colorText, string text)
        {
            _errorField.color = colorBg;
            _errorText.color = colorText;
            _errorText.text = text;
        }

        /// <summary>
        /// Sets the bar at once, waits timeToHide seconds, then hides it through Hide.
        /// </summary>
        private IEnumerator ShowErrorField(Color colorBg, Color colorText, string text, float timeToHide)
        {
            SetField(colorBg, colorText, text);
            yield return new WaitForSeconds(timeToHide);
            Hide();
        }
    }
}
