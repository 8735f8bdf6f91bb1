/*
 * Links notifications to game code: gift-press and kiss-answer receivers, kiss answers in both
 * directions, text processor reset.
 */
using System;
using Kiss.Player;
using Kiss.Room;
using UnityEngine;

namespace Kiss.InGameNotification
{
	public interface INotificationBridge
	{
		void AddGiftPressedReceiver(Action<Profile, RectTransform, RectTransform> onGiftPopupPressed);
		void AddKissAnswerReceiver(Action<PlayerAnswer> onUserAnswered);
		void ProvidePartnerKissAnswer(PlayerAnswer answer);
		void ProvideMyKissAnswer();
		void ResetTextProcessor();
	}
}
