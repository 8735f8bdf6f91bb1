/*
 * Holds one model for its whole lifetime, applies each command to it, then raises onUpdated with
 * that command and the updated model.
 */
using System;

namespace Kiss.InGameNotification
{
	public class NotificationCommandsInvoker<TModel, TCommand> : INotificationCommandsInvoker<TModel, TCommand> where TModel : INotificationModelBase where TCommand : INotificationCommand<TModel>
	{
		public TModel model
		{
			private set;
			get;			
		}

		public event Action<TCommand, TModel> onUpdated
		{
			add
			{
				_onUpdated += value;
			}
			remove
			{
				_onUpdated -= value;
			}
		}

		public NotificationCommandsInvoker (TModel model)
		{
			this.model = model;
		}

		public void Execute(TCommand command)
		{
			// Running the command first means subscribers see the model after the change.
			command.Execute (model);
			// With no subscribers the delegate is null, so this check keeps the call from
			// throwing.
			if (_onUpdated != null)
			{
				_onUpdated (command, model);
			}
		}

		Action<TCommand, TModel> _onUpdated;
	}
}
