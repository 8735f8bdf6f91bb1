using Kiss.Config;
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network.Events {
    /// <summary>
    /// Отправляет триггеры для локальных дейли-тасок
    /// </summary>
    [EventMethodName("dailytasks.progress")]
    public class DailyTaskProgress : IEvent {
        /// <summary>
        /// The JSON key is "id", whereas TaskProgress reads "taskId". Json.NET fills the private
        /// setters because of the attribute.
        /// </summary>
        [JsonProperty("id")]
        public uint taskId { get; private set; }

        [JsonProperty("completed_stages")]
        public int completedStages { get; private set; }
    }

    /// <summary>
    /// Посылает изменение коротких данных/статуса локальных дейли-тасок
    /// </summary>
    [EventMethodName("dailytasks.switch")]
    public class DailyTaskSwitch : IEvent {
        /// <summary>
        /// configShort is a public field, so it can still be changed after deserialization.
        /// </summary>
        [JsonProperty("config_short")]
        public DailyTaskConfigShort configShort;
    }
}
