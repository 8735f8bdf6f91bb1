/*
 * Shows one effect in the inventory list, locked or owned, with its remaining time or usages, a
 * new badge, rarity and buttons. SetData fills the view from the catalogue item and the optional
 * owned copy, and SetEquippedEffect then swaps the equip button for a checkmark. Focusing expands
 * the view and lifts it above its neighbours with its own Canvas, while unfocusing collapses it
 * and removes that Canvas. Both run as coroutines that wait for running fades, with
 * _viewIsSelected recording which state was last reached. Equip and preview actions go through the
 * current InventoryScreen and a preview dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Kiss.Effects;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Kiss.UI.Common;
using Kiss.Utils;
using Kiss.Utils.UI;
using Mellemex.Utils;
using Mellemex.Utils.Timer;

namespace Kiss.UI.Inventory
{
    public class EffectView : BaseGoodView<EffectItemReadOnly>
    {
        #region Serialization
        [SerializeField]
        private ExpandableComponent _expandableView;
        [SerializeField]
        private Text _lockedTextMessage;
        [SerializeField]
        private ImageEx _lockImage;

        [SerializeField]
        private Text _timeLeft;
        [SerializeField]
        private Text _usagesLeft;
        [SerializeField]
        private Timer _timer;

        [SerializeField]
        private FadeGroup _fades;

        [SerializeField]
        private Button _previewButton;
        [SerializeField]
        private Button _equipButton;
        [SerializeField]
        private Button _howToGetButton;

        [SerializeField]
        private ExpandableComponent _timerExpand;
        [SerializeField]
        private ExpandableComponent _usagesExpand;

        [SerializeField]
        private GameObject _fakeButton;
        #endregion

        /// <summary>
        /// Owned copy of the effect, or null when the player lacks it; it drives the lock, timer,
        /// badge and button state and is passed to the preview dialog.
        /// </summary>
        private EffectInventoryItem _inventoryEffectItem;
        private bool _viewIsSelected = false;

        public bool isSelected { get { return _viewIsSelected; } }

        /// <summary>
        /// Step order matters: _inventoryEffectItem must be stored before SetNewFrameAndCheckbox,
        /// which reads the field rather than its argument. Owned effects show Equip and missing
        /// ones show How to get; the checkmark and fake button stay hidden until SetEquippedEffect
        /// runs.
        /// </summary>
        public void SetData(EffectItemReadOnly item, EffectInventoryItem itemInInventory = null)
        {
            this.item = item;

            _inventoryEffectItem = itemInInventory;
            bool itemIsInInventory = itemInInventory != null;


            _lockedTextMessage.enabled = false;

            SetTimerOrCounter(itemInInventory);
            SetIcon(itemInInventory);
            SetLockState(itemInInventory);
            SetNewFrameAndCheckbox(itemInInventory);

            _previewButton.gameObject.SetActive(true);
            _howToGetButton.gameObject.SetActive(!itemIsInInventory);
            _equipButton.gameObject.SetActive(itemIsInInventory);
            _fakeButton.SetActive(false);
            _selectedCheckmark.SetActive(false);

            ShowIcon();


            _fades.FadeImmidiately();

            // Rarity is looked up by effect id and type, and is skipped when no effects config is
            // loaded.
            if (GameConfig.instance.effects != null)
                ShowRarity(GameConfig.instance.effects.GetEffectRarity(new EffectItem()
                {
                    effectId = item.effectId,
                    type = item.type,
                }));
        }

        /// <summary>
        /// Counts as equipped when the active effect has this effect id; a null effect counts as
        /// not equipped. The fake button takes the place of the hidden equip button, and fades are
        /// reset only for views that are not equipped.
        /// </summary>
        public void SetEquippedEffect(ActiveEffect equippedEffect)
        {
            bool isEquipped = equippedEffect != null && equippedEffect.effectId == item.effectId; 
            _selectedCheckmark.SetActive(isEquipped);
            _equipButton.gameObject.SetActive(!isEquipped);
            _fakeButton.SetActive(isEquipped);
            if (!isEquipped)
            {
                _fades.FadeImmidiately();
            }
        }

        /// <summary>
        /// Stopping coroutines first cancels a pending unselect, so the two routines never run
        /// together.
        /// </summary>
        public void FocusView()
        {
            StopAllCoroutines();
            StartCoroutine(SelectViewRoutine());
        }

        /// <summary>
        /// With onlyDisableCanvas set, the sorting Canvas is removed at once, without collapsing or
        /// fading.
        /// </summary>
        public void UnfocusView(bool onlyDisableCanvas = false)
        {
            if (onlyDisableCanvas)
            {
                DisableCanvas();
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(UnselectViewRoutine());
            }
        }

        public void EquipEffect()
        {
            var screen = UIManager.instance.currentScreen as InventoryScreen;
            if (screen != null)
            {
                screen.EquipEffect(item);
            }
        }

        public void ShowHowToGetDialog()
        {
            KissUI.instance.OpenHowToGetEffectsDialog();
        }

        /// <summary>
        /// The equipped effect passed in is the profile's active one of the same type, which may be
        /// a different effect. Choosing equip in the dialog calls EquipEffect.
        /// </summary>
        public void ShowPreviewDialog()
        {
            PreviewEffectDialog.ShowParameters parameters = new PreviewEffectDialog.ShowParameters();

            parameters.effectItem = item;
            parameters.inventoryEffectItem = (_inventoryEffectItem == null) ? null : _inventoryEffectItem.readOnly;
            var equippedEffect = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveEffect(item.type);
            parameters.equippedEffect = (equippedEffect == null) ? null : equippedEffect.readOnly;

            parameters.onEquip += EquipEffect;

            UIManager.instance.ShowDialog<PreviewEffectDialog>(parameters);
        }

        protected override string GetStaticUrl(EffectItemReadOnly item)
        {
            var gameConfig = GameConfig.instance;
            return gameConfig.effects.GetEffectImgUrl(new EffectItem()
            {
                effectId = item.effectId,
                type = item.type,
            });
        }

        #region Private methods
        /// <summary>
        /// The badge shows only for owned items; the &amp;&amp; keeps ItemIsNew from being reached
        /// with a null item.
        /// </summary>
        private void SetNewFrameAndCheckbox(EffectInventoryItem itemState)
        {
            var itemIsInInventory = _inventoryEffectItem != null;
            _newItemContainerObject.SetActive(itemIsInInventory && ItemIsNew(itemState));
        }

        /// <summary>
        /// Waits until no fade is running and the view is not already selected, so a second focus
        /// waits for an unselect first. The added Canvas overrides sorting at order 1 to draw over
        /// sibling views, and the GraphicRaycaster lets that Canvas receive clicks.
        /// </summary>
        private IEnumerator SelectViewRoutine()
        {
            while (_fades.inProgress || _viewIsSelected)
                yield return null;

            var haveItem = _inventoryEffectItem != null;
            _lockedTextMessage.gameObject.SetActive(!haveItem);

            _expandableView.Expand();
            if (_timerExpand.isActiveAndEnabled) _timerExpand.Expand();
            if (_usagesExpand.isActiveAndEnabled) _usagesExpand.Expand();
            _fades.Show();

            var cv = gameObject.AddComponent<Canvas>();
            cv.overrideSorting = true;
            cv.sortingOrder = 1;

            gameObject.AddComponent<GraphicRaycaster>();

            _viewIsSelected = true;
        }

        /// <summary>
        /// Waits until fades finish and the view has been selected, so an unfocus issued during a
        /// focus takes effect once the focus completes. The timer and usages blocks collapse only
        /// if active, matching what SelectViewRoutine expanded.
        /// </summary>
        private IEnumerator UnselectViewRoutine()
        {
            while (_fades.inProgress || !_viewIsSelected)
                yield return null;

            _fades.Fade();
            _expandableView.Collapse();

            _viewIsSelected = false;

            if (_timerExpand.isActiveAndEnabled) _timerExpand.Collapse();
            if (_usagesExpand.isActiveAndEnabled) _usagesExpand.Collapse();

            DisableCanvas();
        }

        /// <summary>
        /// Removes the components added by SelectViewRoutine; any component that is missing is
        /// skipped.
        /// </summary>
        private void DisableCanvas()
        {
            var gr = GetComponent<GraphicRaycaster>();
            if (gr != null)
                Destroy(gr);

            var cv = GetComponent<Canvas>();
            if (cv != null)
                Destroy(cv);
        }

        private bool ItemIsNew(EffectInventoryItem itemState)
        {
            return itemState.isNew;
        }

        /// <summary>
        /// Usages take precedence over time. countUsages 3 with endTime 500 shows only the counter,
        /// countUsages 0 with endTime 500 shows only the timer, and both zero hide both. A missing
        /// item hides both blocks.
        /// </summary>
        private void SetTimerOrCounter(EffectInventoryItem itemState)
        {
            var isAvatar = itemState != null;
            if (isAvatar)
            {
                var hasEndTime = itemState.countUsages <= 0 && itemState.endTime > 0;
                var hasUsages = itemState.countUsages > 0;

                if (hasEndTime)
                {
                    _timer.endTime = DateUtils.ConvertToDateTime(itemState.endTime);
                }

                if (hasUsages)
                {
                    _usagesLeft.text = itemState.countUsages.ToString();
                }

                _timerExpand.gameObject.SetActive(hasEndTime);
                _usagesExpand.gameObject.SetActive(hasUsages);
            }
            else
            {
                _timerExpand.gameObject.SetActive(false);
                _usagesExpand.gameObject.SetActive(false);
            }
        }

        private void SetIcon(EffectInventoryItem itemState)
        {

        }

        /// <summary>
        /// The lock icon shows exactly when the effect is not owned.
        /// </summary>
        private void SetLockState(EffectInventoryItem itemState)
        {
            var unlocked = itemState != null;
            _lockImage.gameObject.SetActive(!unlocked);
        }

        /// <summary>
        /// For owned items, disables the lock image component, hides the locked message and fades
        /// the view without collapsing it.
        /// </summary>
        private void UnfocusView(EffectInventoryItem itemState)
        {
            var availiable = itemState != null;
            _lockImage.enabled = !availiable;
            _lockedTextMessage.gameObject.SetActive(false);
            _fades.Fade();
        }
        #endregion
    }
}
