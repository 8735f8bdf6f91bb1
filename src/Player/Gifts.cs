/*
 * A gift record with gift id, sender, receiver and created value, copyable field by field from
 * another Gift or from its read-only view, which exposes the same four values.
 */
using Kiss.Utils;
using System;

namespace Kiss.Player
{
    [Serializable]
    public class Gift : ReadOnlyProvider<GiftReadOnly>
    {
        public uint giftId;
        public ulong senderId;
        public ulong receiverId;
        public uint created;

        public Gift() {}
        public Gift(Gift other)
        {
            giftId = other.giftId;
            senderId = other.senderId;
            receiverId = other.receiverId;
            created = other.created;
        }

        /// <summary>
        /// Copies through the view's getters, so the new Gift is independent of the wrapped one.
        /// </summary>
        public Gift(GiftReadOnly other)
        {
            giftId = other.giftId;
            senderId = other.senderId;
            receiverId = other.receiverId;
            created = other.created;
        }
    }

    public class GiftReadOnly : ReadOnlyBase<Gift>
    {
        public uint giftId { get { return _object.giftId; } }
        public ulong senderId { get { return _object.senderId; } }
        public ulong receiverId { get { return _object.receiverId; } }
        public uint created { get { return _object.created; } }
    }
}
