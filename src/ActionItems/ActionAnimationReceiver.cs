/*
 * Queues action animations by queue id and plays them one at a time on this object's Animator,
 * spawning an overlay prefab and a flying effect for each. PlayAction puts entries into a
 * per-queue list held in a shared dictionary. ContinueActionsAnimations starts a coroutine that
 * polls queue 0 every 0.1 s and takes the first entry whose loading callback has stopped waiting.
 * For that entry it creates the overlay prefab for the id the first time it is seen, fires the
 * Animator trigger and waits out the league duration. PauseActionsItemsAnimations stops that
 * coroutine, sends prevent triggers and hides the overlay.
 */
using System.Linq;

namespace Kiss.ActionItems
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Kiss.UI.Effects;
    using Kiss.Utils;

    using Mellemex.Utils;

    using UnityEngine;

    /// <summary>
    /// The animator getter relies on this attribute to find an Animator on the same object.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ActionAnimationReceiver : ValidateMonoBehaviour
    {
        // World transform with action item animations
        [SerializeField]
        private Transform _actionsOverlayAnimations;

        // Animator
        private Animator _animator;

        // Action animations queue processing
        private Coroutine _queuedActionProcessing;

        // Duration of a league action animation
        [SerializeField]
        private float _leagueActionAnimationDuration = 7f;

        // Queue of animation for sender idx
        private Dictionary<int, List<QueuedAction>> _queuedActions = new Dictionary<int, List<QueuedAction>>();

        // Action animations instances
        private List<ActionAnimationInstance> _actionItemsInstances = new List<ActionAnimationInstance>();

        // Animator getter
        public Animator animator
        {
            get
            {
                // The component is looked up on first access and cached for later calls.
                if (this._animator == null)
                {
                    this._animator = GetComponent<Animator>();
                }

                return this._animator;
            }
        }

        /// <summary>
        /// TryGetValue leaves the list null for an unknown id, so an empty list is created and
        /// registered; callers therefore never get null.
        /// </summary>
        private List<QueuedAction> GetQueueById(int queueId)
        {
            List<QueuedAction> queuedActions;
            this._queuedActions.TryGetValue(queueId, out queuedActions);

            if (queuedActions == null)
            {
                queuedActions = new List<QueuedAction>();

                this._queuedActions.Add(queueId, queuedActions);
            }

            return queuedActions;
        }

        // Play action item animatio from queue
        public void PlayAction(int id, Transform senderTransform, int queueId = 0)
        {
            List<QueuedAction> queuedActions = GetQueueById(queueId);

            // The loading callback comes from ActionItemsController, and the processing loop skips
            // this entry while its keepWaiting is true.
            var newQueuedAction = new QueuedAction { actionId = id, senderTransform = senderTransform, loading = SingletonMonoBehaviour<ActionItemsController>.instance.GetLeagueActionAnimationCallback(id) };

            // Entries are inserted at the front, and the loop takes the first ready one. If A and
            // then B are both ready, B plays first.
            queuedActions.Insert(0, newQueuedAction);
        }

        // Pause actions items animations
        public void PauseActionsItemsAnimations()
        {
            if (this._queuedActionProcessing != null)
            {
                // Clearing the handle afterwards matters because ContinueActionsAnimations only
                // starts a new loop when the handle is null.
                StopCoroutine(this._queuedActionProcessing);
            }

            this._queuedActionProcessing = null;

            this.animator.SetTrigger("actionLeaguePrevent");

            if (this._actionsOverlayAnimations != null)
            {
                // Enumerating a Transform visits its direct children, and each child is expected
                // to carry an Animator.
                foreach (Transform action in this._actionsOverlayAnimations)
                {
                    action.GetComponent<Animator>().SetTrigger("prevent");
                }

                this._actionsOverlayAnimations.gameObject.SetActive(false);
            }
        }

        // Continue actions animations
        public void ContinueActionsAnimations()
        {
            // A repeated call while the loop is running does nothing, so only one loop ever runs.
            if (this._queuedActionProcessing != null)
            {
                return;
            }

            // Only the default queue 0 is processed.
            this._queuedActionProcessing = StartCoroutine(this.ProcessActionQueue());
        }

        // Clear actions queue
        public void ResetActionQueue()
        {
            this._queuedActions.Clear();
        }

        // Play action item animation internal
        public void PlayActionInternal(int id)
        {
            // Looks up the child by the "Animation_<id>" name that ProcessActionQueue gives to
            // each instantiated prefab.
            var actionItem = this._actionsOverlayAnimations.Find("Animation_" + id);

            if (actionItem != null)
            {
                actionItem.GetComponent<Animator>().SetTrigger("play");
            }
        }

        // Process queued actions
        private IEnumerator ProcessActionQueue(int queueId = 0)
        {
            // The wait objects are created once and reused on every pass.
            WaitForSeconds waitForFinishAction = new WaitForSeconds(this._leagueActionAnimationDuration);

            const float processQueueUpdateTime = 0.1f;

            WaitForSeconds waitForNextAction = new WaitForSeconds(processQueueUpdateTime);

            List<QueuedAction> queue = GetQueueById(queueId);

            // This loop never exits by itself and ends only through StopCoroutine.
            while (true)
            {
                QueuedAction nextAction = queue.FirstOrDefault(x => !x.loading.keepWaiting);

                if (nextAction != null)
                {
                    // Each action id gets a single overlay prefab instance, which is kept in
                    // _actionItemsInstances and reused.
                    ActionAnimationInstance animationInstance = this._actionItemsInstances.FirstOrDefault(x => x.id == nextAction.actionId);

                    if (animationInstance == null)
                    {
                        ActionItemsAnimation itemAnimationBundle = SingletonMonoBehaviour<ActionItemsController>.instance.loadedItemActions.FirstOrDefault(x => x.id == nextAction.actionId);

                        // Even when the bundle is missing, the entry is still dequeued and the
                        // Animator trigger and flying effect still run.
                        if (itemAnimationBundle == null)
                        {
                            Debug.LogError("Can't play action animation " + nextAction.actionId + ": - not found animation bundle");
                        }
                        else
                        {
                            animationInstance = new ActionAnimationInstance();

                            this._actionItemsInstances.Add(animationInstance);

                            GameObject itemAnimation = Instantiate(itemAnimationBundle.prefab, this._actionsOverlayAnimations);

                            itemAnimation.name = "Animation_" + nextAction.actionId;

                            animationInstance.id = nextAction.actionId;
                            animationInstance.animation = itemAnimation.GetComponent<Animator>();
                        }
                    }

                    // The entry is removed before animating so that the next pass cannot pick it
                    // again.
                    queue.Remove(nextAction);

                    // The id is set before the trigger so the value is already in place when the
                    // trigger fires.
                    this.animator.SetInteger("actionLeagueId", nextAction.actionId);
                    this.animator.SetTrigger("actionLeagueAction");

                    if (this.animator.runtimeAnimatorController == null)
                    {
                        Debug.LogWarning("ActionAnimationReceiver: animator.runtimeAnimatorController is null!");
                    }

                    // The `as` casts pass null if either transform is not a RectTransform.
                    SingletonMonoBehaviour<FlyingActionLeagueEffects>.instance.Animate(nextAction.actionId, nextAction.senderTransform as RectTransform, this.transform as RectTransform);

                    // With the default duration of 7 s plus the 0.1 s poll below, consecutive
                    // actions start at least 7.1 s apart.
                    yield return waitForFinishAction;
                }

                // Delay before checking the queue again
                yield return waitForNextAction;
            }
        }

        // One bundle, many instances
        private class ActionAnimationInstance
        {
            // Actions item animation id
            public int id;

            // Actions item animation
            public Animator animation;
        }

        // Action item queued
        private class QueuedAction
        {
            // Action id
            public int actionId;

            // Sender transform
            public Transform senderTransform;

            // Loading action wrapper
            public WaitCallback loading;
        }
    }
}
