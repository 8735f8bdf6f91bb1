/*
 * Fills the inventory screen: the profile header plus the frames, hats, icons, effects and
 * action-frames widgets, all read from the PlayerStats singleton, with equip and back actions
 * routed to the screen's view model. Awake loads the localized placeholder texts and builds an
 * observer over the widgets. InitProfile must run before InitInventory, because the effects widget
 * reads the stored profile. InitInventory rebuilds each widget and then resets the new-items
 * config, and OnHide drops the observer and icon subscriptions. Equipping from the item popup
 * returns the new active id, which the matching widget uses to move its selected marker.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using Kiss.Artifacts;
using Kiss.ActionItems;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Shop;
using Kiss.Utils;
using Mellemex;
using Mellemex.Utils;
using Mellemex.Utils.UI;

#endregion

namespace Kiss.UI.Inventory
{
    public class InventoryScreenView : AScreenView<InventoryScreen>
    {
        #region Fields

        [SerializeField] private Text _titleText;
        [SerializeField] private NameAge _nameAge;
        [SerializeField] private PlayerIcon _playerIcon;
        [SerializeField] private EffectsWidget _effectsWidget;
        [SerializeField] private ActionItemsWidget _actionFramesWidget;

        [SerializeField] private ExpiredGoodsWidget _framesWidget;

        [SerializeField] private ExpiredGoodsWidget _hatsWidget;

        [SerializeField] private ExpiredGoodsWidget _iconsWidget;
        [SerializeField] private InventoryItemPopup _inventoryItemPopup;

        private ProfileReadOnly _profile;
        private string _framesPlaceholderText;
        private string _hatsPlaceholderText;
        private string _iconsPlaceholderText;
        private string _actionFramesPlaceholderText;

        private InventoryModelObserver _inventoryObserver;

        #endregion

        #region Unity Lifecycle

        private void Awake()
        {
            // The second argument is the text used when the key has no localized string.
            _framesPlaceholderText = LocalizationData.instance.GetString("frames_goods_placeholder", "No frames");
            _hatsPlaceholderText =   LocalizationData.instance.GetString("hats_goods_placeholder", "No hats");
            _iconsPlaceholderText =  LocalizationData.instance.GetString("icons_goods_placeholder_short", "No icons");
            _actionFramesPlaceholderText =  LocalizationData.instance.GetString("unity_action_frames_goods_placeholder_short", "No action frames");
            // Built once over the same widget instances shown here, then subscribed here and again
            // on every InitInventory.
            _inventoryObserver = new InventoryModelObserver(_framesWidget, _hatsWidget, _iconsWidget, _effectsWidget, _actionFramesWidget);
            _inventoryObserver.SubscribeInventoryModelChanges();
        }

        #endregion

        #region Public Methods

        public void InitProfile()
        {
            // A null profile leaves the header untouched and attaches no icon handler.
            _profile = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile;

            if (_profile == null)
                return;

            _playerIcon.Initialize(_profile);
            _nameAge.SetName(_profile.firstName);
            _nameAge.SetAge(_profile.age, false, false);
            _nameAge.SetIcon(_profile.GetActiveIcon());

            // Removing before adding keeps repeated InitProfile calls from attaching UpdateIcon
            // twice; removing a handler that is not attached does nothing.
            _profile.onActiveIconChanged -= UpdateIcon;
            _profile.onActiveIconChanged += UpdateIcon;
        }

        public void InitInventory()
        {
            // Unsubscribing and then subscribing lets the screen be shown again after OnHide with
            // the observer attached once more.
            _inventoryObserver.UnsubscribeInventoryModelChanges();
            _inventoryObserver.SubscribeInventoryModelChanges();
            InitFramesWidgetData();
            InitHatsWidgetData();
            InitIconsWidgetData();
            InitOrHideEffectsWidget();
            InitActionFramesWidgetData();
            // Runs after every widget has read its new-item list, so the new markers are already
            // built when the config is reset.
            ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.ResetNewItemsConfig();
        }

        private void InitOrHideEffectsWidget()
        {
            // Reads _profile set by InitProfile; when effects are off the whole widget is hidden.
            if (GameConfig.instance.effectsEnabled)
            {
                _effectsWidget.gameObject.SetActive(true);
                var roomEnterEffect = _profile.GetActiveEffect(EffectType.RoomEnter);
                var roomExitEffect = _profile.GetActiveEffect(EffectType.RoomExit);
                var moveToCenter = _profile.GetActiveEffect(EffectType.MoveToCenter);
                _effectsWidget.Init(roomEnterEffect, roomExitEffect, moveToCenter);
            }
            else
            {
                _effectsWidget.gameObject.SetActive(false);
            }
        }

        private void InitFramesWidgetData()
        {
            // No profile or no active frame gives a null id, which matches no view, so nothing
            // shows as equipped.
            var activeFrame = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null
                ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveFrame()
                : null;
            string activeFrameId = activeFrame != null ? activeFrame.id : null;

            // Without an inventory the widget keeps its previous views, but its placeholder text
            // is still set.
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory != null)
            {
                _framesWidget.SetData(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.framesBag, activeFrameId, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.newItemConfig.newFramesItemList);
            }

            _framesWidget.SetPlaceholderText(_framesPlaceholderText);
        }

        private void InitHatsWidgetData()
        {
            var activeHat = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null
                ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveHat()
                : null;
            string activeHatId = activeHat != null ? activeHat.id : null;

            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory != null)
            {
                _hatsWidget.SetData(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.hatsBag, activeHatId, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.newItemConfig.newHatsItemList);
            }

            _hatsWidget.SetPlaceholderText(_hatsPlaceholderText);
        }

        private void InitIconsWidgetData()
        {
            var activeIcon = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null
                ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveIcon()
                : null;
            string activeIconId = activeIcon != null ? activeIcon.id : null;

            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory != null)
            {
                _iconsWidget.SetData(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.iconsBag, activeIconId, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.newItemConfig.newIconsItemList);
            }

            _iconsWidget.SetPlaceholderText(_iconsPlaceholderText);
        }

        private void InitActionFramesWidgetData()
        {
            var activeActionFrame = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null
                ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveActionFrame()
                : null;
            string activeActionFrameId = activeActionFrame != null ? activeActionFrame.itemId : null;

            // The widget is hidden when action items are off or when no action-item set of the
            // Frames type exists.
            if(GameConfig.instance.actionItemsEnabled)
            {
                var actionItemsSet = GameConfig.instance.actionItemsConfig.actionItemsSets.Find(c => c.type == Artifact.Type.Frames);
                if (actionItemsSet == null)
                {
                    _actionFramesWidget.gameObject.SetActive(false);
                    return;
                }

                var actionItemsReadOnly = new List<ActionItemReadOnly>();
                foreach (var actionItem in actionItemsSet.actionItems)
                {
                    actionItemsReadOnly.Add(actionItem.readOnly);
                }

                // Action frames share the frames bag and the frames new-item list; the owned goods
                // are copied into a list because the widget searches it by id.
                var actionFramesNewItemsList = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.newItemConfig.newFramesItemList;
                var actionFramesBag = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.inventory.framesBag.goods.ToList();

                _actionFramesWidget.SetData(actionItemsReadOnly,actionFramesBag, activeActionFrameId, actionFramesNewItemsList);
                _actionFramesWidget.SetPlaceholderText(_actionFramesPlaceholderText);
            }
            else
            {
                _actionFramesWidget.gameObject.SetActive(false);
            }
        }

        public void ShowInventoryItemPopup(ExpiredGoodReadOnly good, RectTransform rectTransform)
        {
            // Converts the pressed item's rect into the ScreenRect coordinate space so the popup
            // can be placed next to it.
            var rect = rectTransform.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform);
            _inventoryItemPopup.Show(rect, good, () =>
            {
                // Each equip call returns the new active id, which moves the selected marker in
                // the matching widget; any other artifact type does nothing.
                switch (good.type)
                {
                    case Artifact.Type.Frames:
                        _framesWidget.SetActiveElement(_viewModel.EquipFrame(good));
                        break;
                    case Artifact.Type.Hats:
                        _hatsWidget.SetActiveElement(_viewModel.EquipHat(good));
                        break;
                    case Artifact.Type.Icons:
                        _iconsWidget.SetActiveElement(_viewModel.EquipIcon(good));
                        break;
                }
            });
        }

        #endregion

        #region Private API
        
        private void UpdateIcon()
        {
            _nameAge.SetIcon(_profile.GetActiveIcon());
        }

        private void EffectItemEquip(EffectItemReadOnly effect)
        {
            _viewModel.EquipEffect(effect);
        }

        #endregion

        #region Events Callbacks

        public void OnBackButtonPressed()
        {
            _viewModel.ShowPreviousScreen();
        }

        #endregion

        /// <summary>
        /// Undoes the observer subscription and the icon handler so a hidden screen no longer
        /// reacts to model or icon changes.
        /// </summary>
        protected override void OnHide()
        {
            _inventoryObserver.UnsubscribeInventoryModelChanges();

            if (_profile != null)
            {
                _profile.onActiveIconChanged -= UpdateIcon;
            }
        }
    }
}
