/*
 * Player chat entry holding the original and translated text, the sender profile, receivers, error
 * and translation state, and callbacks that the row views call when the message or its error
 * marker is pressed. The type key depends on who sent the message, so two views draw this one
 * class.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Kiss.Player;
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Room
{
    [System.Serializable]
    public class ChatMessageData : UI.IScrollElementData
    {
        public string text;
        public string translatedText;
        public Profile user;
        public List<ulong> receivers;

        public bool isError;
        public System.Action<RectTransform, UI.IScrollElementData> onErrorPressed;

        public System.Action<RectTransform, UI.IScrollElementData> onMsgPressed;
        public string lang;
        public UI.ChatTranslatorMessageState state = UI.ChatTranslatorMessageState.unselected;

        public override string type
        {
            get
            {
                // Compares the sender's id with the loaded local profile: a match gives
                // "ChatMeMessage", and no match or no loaded profile gives "ChatMessage"; user
                // must not be null once a profile is loaded.
                if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null &&
                    ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId == user.userId)
                {
                    return "ChatMeMessage";
                }

                return "ChatMessage";
            }
        }
    }
}
