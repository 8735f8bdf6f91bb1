/*
 * Asks the backend to translate a message into the configured translator language and reports the
 * outcome through events and in-game notifications. RequestTranslate is a coroutine driven by a
 * ProgressState. When the translator is disabled in the config, it shows an error and completes
 * without sending anything. Otherwise it sends the request and raises onTranslationReceived with
 * the text, or maps the server's error code to a localized notification. ShowError raises
 * onTranslationError before notifying. SetupDependencies must run before any request, since both
 * stored references are used. The state is completed on every path.
 */
using Kiss.Config;
using Kiss.Network;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.InGameNotification;
using UnityEngine;

namespace Kiss
{
    public class TranslatorController
    {
        private BackendConnection _backendConnection;
        private InGameNotificationController _inGameNotificationController;

        public event Action<string> onTranslationReceived;
        public event Action onTranslationError;

        public void SetupDependencies(BackendConnection backendConnection, InGameNotificationController inGameNotificationController)
        {
            _inGameNotificationController = inGameNotificationController;

            _backendConnection = backendConnection;
        }

        public IEnumerator RequestTranslate(ProgressState state, string msg, string lang, string place)
        {
            if (!SingletonMonoBehaviour<GameConfig>.instance.translatorEnabled)
            {
                ShowError("translator_disabled");
                state.Complete();

                yield break;
            }

            // from is the message's own language; to always comes from the config.
            GetTranslateRequest parameters = new GetTranslateRequest()
            {
                text = msg,
                from = lang,
                to = SingletonMonoBehaviour<GameConfig>.instance.translatorLang,
                place = place
            };
            
            ProgressWithResultState<GetTranslateResponse> requestState = state.SubProgressWithResult<GetTranslateResponse>(1);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<GetTranslateRequest, GetTranslateResponse>(requestState, parameters));

            // A transport failure or a null result is reported as "internal_error", which falls to
            // the default message.
            if (requestState.isSuccess && requestState.result != null)
            {
                // A non-empty error code takes precedence over any translation in the same
                // response.
                if (!string.IsNullOrEmpty(requestState.result.error))
                {
                    ShowError(requestState.result.error);
                }
                else if(onTranslationReceived != null) onTranslationReceived(requestState.result.translation);
            }
            else
            {
                ShowError("internal_error");
            }
            state.Complete();
        }

        private void ShowError(string error)
        {
            if(onTranslationError != null) onTranslationError();

            string errorMessage;
            // Known codes get specific text; "internal_error" and any other code get the generic
            // retry message.
            switch (error)
            {
                case "translator_disabled":
                    errorMessage = LocalizationData.instance.GetString("unity_translate_error_disabled", "At this time, the translator is disabled");
                    break;
                case "service_error":
                    errorMessage = LocalizationData.instance.GetString("unity_translate_error_service", "Translation not available, please try later");
                    break;
                case "wrong_params":
                    errorMessage = LocalizationData.instance.GetString("unity_translate_error_params", "Invalid language");
                    break;
                default:
                    errorMessage = LocalizationData.instance.GetString("unity_translate_error_other", "An error occurred, please try again later");
                    break;
            }

            // The notification carries only the localized message.
            _inGameNotificationController.notificationCreator.CreateNotification(
                NotificationBuilder.CreateNotificationSetting()
                    .AddMessage(errorMessage)
                    .Build());
        }
    }
}
