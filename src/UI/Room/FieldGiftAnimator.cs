/*
 * Queues gift events, one group per sender, and plays them one group at a time. Each group's gifts
 * fly from the sender's slot icon to each receiver's slot icon. A loop coroutine waits while the
 * queue is empty. It takes the most recently added group, plays it to the end, removes it and
 * pauses. A group is played in passes: every pass sends one unit of gift to each receiver that
 * still has gifts. Reset clears the queue and the shared animators, restarts the loop and destroys
 * the spawned gift elements under this transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Network.Events;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Room {
    public class FieldGiftAnimator : MonoBehaviour {
        /// <summary>
        /// One gift event: a sender and everyone who receives something from it.
        /// </summary>
        [Serializable]
        public class GiftReceiversGroup {
            public ulong senderId;
            public List<GiftReceiver> receivers;
        }

        /// <summary>
        /// Slots are searched by userId for both ends of each flight. They must be set through
        /// SetupSlots before any group is played.
        /// </summary>
        private List<PlayerSlot> _playersSlots;
        private readonly List<GiftReceiversGroup> _giftsGroups = new List<GiftReceiversGroup>();

        /// <summary>
        /// Seconds to wait after a whole group finishes.
        /// </summary>
        public float betweenQueueDelay = 0.5f;
        /// <summary>
        /// Seconds to wait after each pass over the receivers.
        /// </summary>
        public float betweenGiftsDelay = 0.1f;

        public void SetupSlots (List<PlayerSlot> playersSlots) {
            _playersSlots = playersSlots;
        }

        public void Reset () {
            _giftsGroups.Clear();

            GiftAnimator.instance.Reset();
            FlyingItemsAnimator.instance.Reset();

            StopAllCoroutines();
            StartCoroutine(ProcessQueueLoop());
            
            foreach (Transform child in transform) {
                Destroy(child.gameObject);
            }
        }

        public void AddGiftsAnimation (List<GiftReceiver> receivers, ulong senderId) {
            var giftReceiversGroup = new GiftReceiversGroup();
            giftReceiversGroup.receivers = receivers;
            giftReceiversGroup.senderId = senderId;

            _giftsGroups.Add(giftReceiversGroup);
        }

        private void Start () {
            CoroutinesHost.StartCoroutine(ProcessQueueLoop());
        }

        private IEnumerator ProcessQueueLoop () {
            while (true) {

                if (_giftsGroups.Count == 0) {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                // Newest first: if groups A then B are queued, B plays before A.
                var currentGroup = _giftsGroups.Last();

                yield return ProcessGiftsGroup(currentGroup);

                // Removes by reference after playback, so groups added while this one played stay
                // queued.
                _giftsGroups.Remove(currentGroup);

                yield return new WaitForSeconds(betweenQueueDelay);
            }
        }

        private IEnumerator ProcessGiftsGroup (GiftReceiversGroup group) {
            // Without a seated sender the group is dropped with its gifts unplayed, and the loop
            // removes it.
            var senderPlayerSlot = _playersSlots.Find(x => x.player != null && x.player.profile != null && x.player.profile.isValid && x.player.profile.userId == group.senderId);

            if (senderPlayerSlot == null) {
                yield break;
            }

            var finished = false;
            
            // Each pass assumes it is the last; any receiver that still has gifts turns the flag
            // back off.
            while (!finished) {
                finished = true;
                foreach (var receiver in group.receivers) {
                
                    if (receiver.gifts.Count > 0) {
                        finished = false;

                        var receiverSlot = _playersSlots.Find(x => x != null && x.player != null && x.player.isValid && x.player.profile!=null && x.player.profile.isValid && x.player.profile.userId == receiver.receiverId);

                        // A receiver who is not seated gets no animation, but the count below
                        // still drops, so the group still ends.
                        if (receiverSlot != null) {
                            var giftId = receiver.gifts.Last().giftId;
                            GiftAnimator.instance.CreateGiftAnimationElement(
                                giftId,
                                transform,
                                senderPlayerSlot.icon.staticGiftImage.rectTransform,
                                receiverSlot.icon.staticGiftImage.rectTransform,
                                TransitionType.RegularGift,
                                null,
                                null,
                                receiverSlot.icon
                            );
                        }

                        // Consumes the caller's lists in place. For example, one entry of count 2
                        // drops to 1 on pass one, is removed on pass two, and pass three finds
                        // nothing and ends.
                        receiver.gifts.Last().count--;

                        if (receiver.gifts.Last().count == 0) {
                            receiver.gifts.RemoveAt(receiver.gifts.Count - 1);
                        }
                    }
                }
                yield return new WaitForSeconds(betweenGiftsDelay);

            }
        }

    }
}
