/*
 * Messenger calls: clear a chat, list chats, send a message, read messages with one user, and send
 * a quick message. Every request except the chat list posts. The chat-list reply reorders itself
 * after deserialization so the most recent conversation comes first.
 */
using Kiss.Dialogs;
using Kiss.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Kiss.Network {
    public class DialogClearStoryRequest : ServerRequestBase {
        /// <summary>
        /// The other party of the chat to clear, sent as "interlocutor_id".
        /// </summary>
        [JsonProperty("interlocutor_id")]
        public ulong id;

        public override string requestName {
            get {
                return "api/messenger/clear_chat";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    public class DialogClearStoryResponse {
        [JsonProperty]
        public bool result;
    }

    public class DialogListRequest : ServerRequestBase {
        public override string requestName {
            get {
                return "api/messenger/get_chats";
            }
        }
    }
    public class DialogListResponse : IOnDeserialized {
        [JsonProperty("result")]
        public List<Dialog> dialogs = new List<Dialog>();

        public void OnDeserialized() {
            // Sorts newest first by comparing y to x, so last-message times 5, 9 and 7 end up as
            // 9, 7, 5. List.Sort is unstable, so chats with equal times may swap places. Each
            // dialog needs a non-null lastMessage, or the comparison throws.
            dialogs.Sort((x, y) => y.lastMessage.time.CompareTo(x.lastMessage.time));
        }
    }

    public class DialogSendMessageRequest : ServerRequestBase {
        [JsonProperty("receiver_id")]
        public ulong receiverId;

        public string text;

        [JsonIgnore]
        public override string requestName {
            get {
                return "api/messenger/send_message";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }

    public class DialogSendMessageResponse {
        /// <summary>
        /// Binds the "result" key to a single Message.
        /// </summary>
        [JsonProperty("result")]
        public Message message;
    }

    public class PersonalDialogListRequest : ServerRequestBase {
        [JsonProperty("interlocutor_id")]
        public ulong userId;

        /// <summary>
        /// Sent under the key "offset" together with "interlocutor_id".
        /// </summary>
        public int offset;

        [JsonIgnore]
        public override string requestName {
            get {
                return "api/messenger/read_messages";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class PersonalDialogListResponse {
        [JsonProperty("result")]
        public List<Message> messages = new List<Message>();
    }

    public class QuickMessageSendRequest : ServerRequestBase {
        [JsonProperty("receiver_id")]
        public ulong receiverId;

        /// <summary>
        /// The quick message is chosen by a string id under "msg_id", and placement goes out under
        /// its own name.
        /// </summary>
        [JsonProperty("msg_id")]
        public string msgId;

        [JsonProperty]
        public string placement;

        [JsonIgnore]
        public override string requestName {
            get {
                return "api/quickMessages/send";
            }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod {
            get {
                return HTTPMethod.Post;
            }
        }
    }
    public class QuickMessageSendResponse {
        [JsonProperty]
        public bool success;
    }
}
