using Kiss.Player;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Kiss.Network.Events {
    /// <summary>
    /// Отправляет триггеры для таски
    /// </summary>
    [EventMethodName("tasks.progress")]
    public class TaskProgress : IEvent {
        /// <summary>
        /// The keys are the member names "taskId", "isFinished" and "subtasks". subtasks stays null
        /// when its key is absent.
        /// </summary>
        [JsonProperty]
        public uint taskId { get; private set; }

        [JsonProperty]
        public bool isFinished { get; private set; }

        [JsonProperty]
        public List<Subtask> subtasks { get; private set; }
    }

    /// <summary>
    /// Посылает событие при изменении активного виджета
    /// </summary>
    [EventMethodName("widget.change")]
    public class ChangeWidget : IEvent {
        /// <summary>
        /// Передаем type виджета
        /// </summary>
        [JsonProperty]
        public string widgetType { get; private set; }
    }
}
