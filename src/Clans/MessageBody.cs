/*
 * One clan chat entry for a scrolling list: original and translated text, time, sender profile,
 * language, translation state and press callbacks.
 */
using System;
using System.Runtime.Serialization;

using UnityEngine;

using Kiss.UI;
using Kiss.Player;
using Kiss.Stats;

namespace Kiss.Clans
{
    [Serializable]
    [DataContract]
    public class MessageBody : IScrollElementData
    {
        public string text;
		public string translatedText;
        public ulong time;
        public ShortProfile user;
        public bool isError;
        public ChatTranslatorMessageState state = ChatTranslatorMessageState.unselected;
		public string lang;
        public Action<RectTransform, IScrollElementData> onErrorPressed;
        public Action<RectTransform, IScrollElementData> onMsgPressed;

        public MessageBody(string text, ulong time, ShortProfile user, string lang)
        {
            this.text = text;
            this.time = time;
            this.user = user;
			this.lang = lang;
        }

        /// <summary>
        /// Returns ClanChatMeMessage when the sender's userId equals the current player's, and
        /// ClanChatMessage otherwise, including when no player profile is loaded.
        /// </summary>
        public override string type
        {
            get
            {
                return PlayerStats.readOnly.profile != null && PlayerStats.readOnly.profile.userId == user.userId ? "ClanChatMeMessage" : "ClanChatMessage";
            }
        }
    }
}
