/*
 * Data records for personal dialog messages in a scroll list: the base holds the text and a
 * numeric time, and each subclass returns its own type key. Sent messages carry an error flag and
 * an error handler. Received ones carry a press handler, translation fields and a translator state
 * that starts as unselected.
 */
using System;
using Kiss.Stats;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kiss.UI.UserDialogs
{
    [Serializable]
    public abstract class PersonalDialogMessageData : IScrollElementData
    {
        public string message;
        public ulong time;
    }

    [Serializable]
    public class PersonalDialogMyMessageData : PersonalDialogMessageData
    {
        public bool isError;
        public Action<RectTransform, IScrollElementData> onErrorPressed;

        public override string type => "MyPersonalDialogMessage";
    }

    [Serializable]
    public class PersonalDialogYourMessageData : PersonalDialogMessageData
    {
        public Action<RectTransform, IScrollElementData> onMsgPressed;
        public string translatedText;
        public string lang;
        public ChatTranslatorMessageState state = ChatTranslatorMessageState.unselected;

        public override string type => "YourPersonalDialogMessage";
    }
}
