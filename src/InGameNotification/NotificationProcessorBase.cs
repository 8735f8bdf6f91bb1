/*
 * Generic FIFO queue shared by the notification processors. Models enter through
 * EnqueNotification, which raises onNotificationEnqued, and leave through DequeueNotification,
 * which keeps the taken model in _lastDequeued for delays, re-queueing and subclass merging. The
 * commands invoker passed in is subscribed so that a close command raises onNotificationClosed,
 * and subclasses add their own handlers for their click commands.
 */
using System;
using System.Collections.Generic;
using Kiss.Utils;


namespace Kiss.InGameNotification
{
    public class
        NotificationProcessorBase<TCommandsInvoker, TModel, TCommand> :
            INotificationProcessorSpecific<TCommandsInvoker, TModel, TCommand>
            where TCommandsInvoker : INotificationCommandsInvoker<TModel, TCommand>
            where TModel : INotificationModelBase
            where TCommand : INotificationCommand<TModel>
    {
        protected readonly List<TModel> _notificationQueue; //queue for notifications
        /// <summary>
        /// Set by every dequeue, to default(TModel) when the queue was empty, and replaced by the
        /// invoker's model in GetBeforeShowingDelay.
        /// </summary>
        protected TModel _lastDequeued; //stored notification info, received from queue

        private readonly int _countMax;


        protected NotificationProcessorBase(int countMax, TCommandsInvoker commandsInvoker)
        {
            _countMax = countMax;
            _notificationQueue = new List<TModel>();
            this.commandsInvoker = commandsInvoker;
            this.commandsInvoker.onUpdated += OnUpdated;
        }


        public event Action<object> onNotificationEnqued;

        /// <summary>
        /// raised when notification is closed by user
        /// </summary>
        public event Action onNotificationClosed;


        //contains concrete implementation of command executor
        public TCommandsInvoker commandsInvoker { get; private set; }


        public bool isEmpty { get { return _notificationQueue.Count == 0; } }
        /// <summary>
        /// Uses strict greater-than, so with countMax 3 the queue counts as overflowed only at four
        /// entries; enqueuing itself never refuses because of this.
        /// </summary>
        public bool isOverflowed { get { return _notificationQueue.Count > _countMax; } }


        /// <summary>
        /// Takes from index 0, so the oldest entry is served first.
        /// </summary>
        public virtual TModel DequeueNotification()
        {
            if (isEmpty)
            {
                _lastDequeued = default(TModel);
                return _lastDequeued;
            }
            var lastDequeuedIndex = 0;
            _lastDequeued = _notificationQueue[lastDequeuedIndex];
            _notificationQueue.RemoveAt(lastDequeuedIndex);
            return _lastDequeued;
        }

        public virtual void EnqueNotification(TModel model)
        {
            _notificationQueue.Add(model);
            onNotificationEnqued.Dispatch(this);
        }

        /// <summary>
        /// Appends to the tail, not the head, and adds default(TModel) if the last dequeue found
        /// the queue empty.
        /// </summary>
        public void EnqueueLastDequeued()
        {
            _notificationQueue.Add(_lastDequeued);
        }


        /// <summary>
        /// Returns 0 when nothing has been dequeued; otherwise the delay is read from the invoker's
        /// current model, which also becomes _lastDequeued.
        /// </summary>
        public virtual float GetBeforeShowingDelay()
        {
            if (_lastDequeued == null || _lastDequeued.Equals(null))
                return 0f;
            _lastDequeued = commandsInvoker.model;
            return _lastDequeued.beforeShowingDelay;
        }


        /// <summary>
        /// prohibits showing of added notifications
        /// </summary>
        public void Reset()
        {
            // Leaves _lastDequeued untouched, so EnqueueLastDequeued can still bring the last one
            // back after a reset.
            _notificationQueue.Clear();
        }


        private void OnUpdated(TCommand command, TModel model)
        {
            if (command is INotificationCommandClose<TModel>)
                Close();
        }


        protected void Close()
        {
            onNotificationClosed.Dispatch();
        }

        protected void RiseOnNotificationEnqued()
        {
            onNotificationEnqued.Dispatch(this);
        }
    }
}
