/*
 * Per-kind processor interfaces for queuing notification models. Each exposes its command invoker,
 * an overflow flag, enqueue and dequeue, re-enqueuing the last dequeued model, the before-showing
 * delay and Reset, plus events for an enqueued and a closed notification. The kiss and gift
 * variants add click events (the gift one carries the sender and a RectTransform). Message, gift
 * and mentor add a lookup of a notification similar to the last one.
 */
using System;
using Kiss.Player;
using Kiss.Room;
using UnityEngine;

namespace Kiss.InGameNotification
{
	public interface INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand> : IEmpty
	{
		/// <summary>
		/// The argument is typed as object, so one handler type fits the processors of every kind.
		/// </summary>
		event Action<object> onNotificationEnqued;
		event Action onNotificationClosed;

		TCommandsInvoker commandsInvoker { get; }
		bool isOverflowed { get; }

		TModel DequeueNotification();
		void EnqueNotification(TModel model);
		void EnqueueLastDequeued();
		float GetBeforeShowingDelay();
		void Reset();
	}

	public interface INotificationProcessorKiss<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand>
	{
		event Action<PlayerAnswer> onKissClicked;
	}

	public interface INotificationProcessorMessage<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand>
	{
		TModel GetSimilarNotificationAsLast();
	}

	public interface INotificationProcessorGift<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand>
	{
		event Action<Profile, RectTransform> onGiftClicked;

		TModel GetSimilarNotificationAsLast();
	}

	public interface INotificationProcessorMentor<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand>
	{
		TModel GetSimilarNotificationAsLast();
	}

	/// <summary>
	/// Chat, reward, album sticker, text and role add nothing to the common contract.
	/// </summary>
	public interface INotificationProcessorChat<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand> { }
	public interface INotificationProcessorReward<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand> { }
	public interface INotificationProcessorAlbumSticker<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand> { }
	public interface INotificationProcessorText<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand> { }
	public interface INotificationProcessorRole<TCommandsInvoker, TModel, TCommand> : INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand> { }
}
