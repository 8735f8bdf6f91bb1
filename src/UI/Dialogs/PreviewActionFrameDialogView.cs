/*
 * Shows a preview of an action frame: the player's slot wears the chosen frame while an avatar of
 * the other gender replays the frame's action every 4.5 seconds. The dialog model supplies the
 * item id, type and action id and handles Equip and HowToGet, while the view relays button presses
 * and then hides itself. InitPlayerSlot has to run before PlayEffect, because the coroutine picks
 * the receiving avatar from the gender that InitPlayerSlot stores.
 */
using System;
using System.Collections;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Player;
using Kiss.Room;
using Kiss.UI.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class PreviewActionFrameDialogView : AnimatedAppearDialogView<PreviewActionFrameDialog>
    {
        [SerializeField] private PlayerSlot _player;
        [SerializeField] private PlayerSlot _womanAvatar;
        [SerializeField] private PlayerSlot _manAvatar;
        [SerializeField] private Button _equipButton;
        [SerializeField] private Button _howToGetButton;
        private Gender _playerGender;
        private Coroutine _previewCoroutine;

        /// <summary>
        /// Stores the player's gender for the later choice of receiver, fills the player slot from
        /// the profile with the given frame applied, and fills both avatar slots from one freshly
        /// created default Profile.
        /// </summary>
        public void InitPlayerSlot(Profile profile, ExpiredGood actionItemExpiredGood)
        {
            _playerGender = profile.gender;
            _player.Initialize(new Kiss.Room.Player(profile, 0).readOnly);
            _player.icon.SetFrame(actionItemExpiredGood);

            var femaleProfile = new Profile();
            var femalePlayerReadOnly = new Kiss.Room.Player(femaleProfile, 1).readOnly;
            _womanAvatar.Initialize(femalePlayerReadOnly);
            _manAvatar.Initialize(femalePlayerReadOnly);
        }

        public void OnHowToGetPressed()
        {
            _model.HowToGet();
            Hide();
        }

        public void OnEquipPressed()
        {
            _model.Equip();
            Hide();
        }

        public override void OnHide()
        {
            base.OnHide();
            // Stops the coroutine started by PlayEffect; with looped set, that coroutine has no
            // end of its own, so hiding is what ends the replay.
            CoroutinesHost.StopCoroutine(_previewCoroutine);
        }

        public void ShowButtons(bool inInventory, bool isEquipped)
        {
            // Equip shows only for an owned frame that is not worn, and How-to-get only for one
            // not owned; an owned and equipped frame shows neither button.
            _equipButton.gameObject.SetActive(inInventory && !isEquipped);
            _howToGetButton.gameObject.SetActive(!inInventory);
        }

        public void PlayEffect(bool looped = false)
        {
            var itemId = _model.GetItemId();
            var itemType = _model.GetItemType();
            _previewCoroutine = CoroutinesHost.StartCoroutine(PlayEffectCoroutine(itemId, itemType, looped));
        }

        private IEnumerator PlayEffectCoroutine(string id, Artifact.Type type, bool looped)
        {
            // A male player gets the woman avatar as receiver, and any other gender value gets the
            // man avatar.
            PlayerSlot recieverAvatar = _playerGender.Equals(Gender.Male) ? _womanAvatar : _manAvatar;
            ActionAnimationReceiver slotAnimationReceiver = recieverAvatar.GetComponent<ActionAnimationReceiver>();
            var actionLoopDelay = new WaitForSeconds(4.5f);

            // The receiver's Animator is switched to its loaded state before the first action
            // plays on it.
            SetFakeAvatarLoadedParam(recieverAvatar.gameObject);
            slotAnimationReceiver.ContinueActionsAnimations();

            // The do-while plays the action once when looped is false; otherwise it replays every
            // 4.5 seconds until OnHide stops the coroutine.
            do {
                slotAnimationReceiver.PlayAction(_model.GetActionId(), _player.transform);
                yield return actionLoopDelay;
            } while (looped);
        }

        public void SetFakeAvatarLoadedParam(GameObject targetAvatar)
        {
            targetAvatar.GetComponentInChildren<Animator>().SetBool("avatarLoaded", true);
        }
    }
}
