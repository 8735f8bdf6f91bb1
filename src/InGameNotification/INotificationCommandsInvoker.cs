/*
 * Invoker owning one model; executes commands and exposes onUpdated with command and model.
 */
using System;

namespace Kiss.InGameNotification
{
	public interface INotificationCommandsInvoker<TModel, TCommand>
	{
		TModel model { get; }

		event Action<TCommand, TModel> onUpdated;

		void Execute(TCommand command);
	}
}
