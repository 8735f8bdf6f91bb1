/*
 * Shop row for a collection whose reward is an action, previewing that action's animation on an
 * avatar slot. SetupData initializes both avatar slots with a player built from a new Profile,
 * hides them, shows the preview button, measures row and viewport heights and may schedule an
 * autoplay staggered by row index. A preview, from PlayPreview or autoplay, runs
 * PlayEffectCoroutine on CoroutinesHost: it fades the button out, shows the opposite-gender
 * avatar, plays the action for _animationTime, then restores both. Because those coroutines run on
 * the shared host and not on this component, OnDisable stops them explicitly.
 */
using System.Collections;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.UI.Room;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.Config;

namespace Kiss.UI.Shop
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CollectionActionItemView : CollectionItemView
    {
        [SerializeField] private Button _playPreviewButton;

        [SerializeField] private PlayerSlot _womanAvatar;

        [SerializeField] private PlayerSlot _manAvatar;

        [SerializeField] private CanvasGroup _effectPreviewBtnCanvasGroup;

        public RectTransform contentRectTransform;

        float _contentHeight;
        float _height;

        /// <summary>
        /// Length of one preview loop and also the per-index autoplay stagger: row 2 waits 11
        /// seconds before its first visibility check.
        /// </summary>
        const float _animationTime = 5.5f;

        Coroutine _playEffectCoroutine;
        Coroutine _autoplayEffectCoroutine;

        /// <summary>
        /// Scroll tolerance in UI units used by the autoplay position checks.
        /// </summary>
        const float _offset = 10;

        public void PlayPreview()
        {
            PlayEffect();
            OnCollectionActionPreviewPressed();
        }

        public override void SetupData(IScrollElementData data)
        {
            base.SetupData(data);

            var playerProfile = new Kiss.Player.Profile();
            var recieverPlayer = new Kiss.Room.Player(playerProfile, 1).readOnly;

            _womanAvatar.Initialize(recieverPlayer);
            _womanAvatar.transform.parent.gameObject.SetActive(false);

            _manAvatar.Initialize(recieverPlayer);
            _manAvatar.transform.parent.gameObject.SetActive(false);

            SetPreviewButtonState(true);
            _height = GetHeight();

            var scroll = GetComponentInParent<ScrollRectEx>();
            _contentHeight = scroll.GetComponent<RectTransform>().rect.height;

            // When the content is scrolled more than _offset, the first row schedules no autoplay.
            if (contentRectTransform.anchoredPosition.y > _offset && index == 0)
                return;

            // Content pulled the other way by more than _offset skips autoplay for every row.
            if (contentRectTransform.anchoredPosition.y < -_offset)
                return;

           _autoplayEffectCoroutine = CoroutinesHost.StartCoroutine(AutoPlayEffectCoroutine(index));
        }

        private void SetPreviewButtonState(bool state)
        {
            // With a CanvasGroup the button fades over frames; otherwise it is switched on or off
            // at once.
            if (_effectPreviewBtnCanvasGroup != null)
                StartCoroutine(SetCanvasGroupAlpha(state ? 1 : 0));
            else
                _playPreviewButton.gameObject.SetActive(state);
       
        }

        private bool IsCanAutoPlay()
        {
            // The row's bottom, estimated as _height * (index + 1), must lie below viewport height
            // + scroll + _offset. Example: height 200, index 2 gives 600; viewport 500, scroll 50
            // gives 560; 600 >= 560, so false.
            return !(_height * (index + 1) >= _contentHeight + contentRectTransform.anchoredPosition.y + _offset);
        }
        
        void OnDisable()
        {
            if (_playEffectCoroutine != null)
                CoroutinesHost.StopCoroutine(_playEffectCoroutine);

            if (_autoplayEffectCoroutine != null)
                CoroutinesHost.StopCoroutine(_autoplayEffectCoroutine);
        }

        IEnumerator AutoPlayEffectCoroutine(int idx)
        {
            yield return new WaitForSeconds(_animationTime * idx);

            // Polls once a second until the row is in view, with no upper limit on waiting.
            while (!IsCanAutoPlay())
                yield return new WaitForSeconds(1f);

            PlayEffect();
        }

        IEnumerator SetCanvasGroupAlpha(float targetAlpha)
        {
            var initialAlpha = _effectPreviewBtnCanvasGroup.alpha;
            var fadingSteps = 10;

            for (var i = 0; i <= fadingSteps; i++)
            {
                // Linear blend over 11 frames (i = 0..10), ending exactly on targetAlpha; fading 1
                // to 0, frame 3 sets 0.7.
                _effectPreviewBtnCanvasGroup.alpha = targetAlpha * i / fadingSteps + initialAlpha * (1 - (float)i / fadingSteps);
                yield return  null;
            } 
        }

        private void PlayEffect()
        {
            var idName = _data.collection.reward.id;
            var idType = _data.collection.reward.type;

            _playEffectCoroutine = CoroutinesHost.StartCoroutine(PlayEffectCoroutine(idName, idType));
        }

         IEnumerator PlayEffectCoroutine(string id, Artifact.Type type)
        {
            var actionLoopDelay = new WaitForSeconds(_animationTime);

            SetPreviewButtonState(false);

            // A male profile previews on the woman avatar, any other gender on the man avatar.
            Kiss.UI.Room.PlayerSlot recieverAvatar = playerProfile.gender == Gender.Male ? _womanAvatar : _manAvatar;

            recieverAvatar.transform.parent.gameObject.SetActive(true);
            SetFakeAvatarLoadedParam(recieverAvatar.gameObject);

            var slotAnimationReceiver = recieverAvatar.GetComponent<ActionAnimationReceiver>();

            slotAnimationReceiver.ContinueActionsAnimations();

            // The action to play is the config entry in the reward type's item set whose itemId
            // equals the reward id.
            var itemSet = GameConfig.instance.actionItemsConfig.GetItemsSetByType(_data.collection.reward.type);
            var targetItem = itemSet.actionItems.Find(i => i.itemId == id);

            slotAnimationReceiver.PlayAction(targetItem.actionId, _playerIcon.transform, 0);

            yield return actionLoopDelay;

            SetPreviewButtonState(true);
            recieverAvatar.transform.parent.gameObject.SetActive(false);
        }

        public void SetFakeAvatarLoadedParam(GameObject targetAvatar)
        {
            // Forces the avatar animator into its loaded, present state without the presence
            // effect.
            targetAvatar.GetComponentInChildren<Animator>().SetBool("avatarLoaded", true);
            targetAvatar.GetComponentInChildren<Animator>().SetBool("presence", true);
            targetAvatar.GetComponentInChildren<Animator>().SetBool("presenceWithEffect", false);
        }
    }
}
