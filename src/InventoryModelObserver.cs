/*
 * Keeps five inventory widgets in step with the player's data by hooking handlers onto events of
 * the shared PlayerStats.readOnly inventory bags and profile. SubscribeInventoryModelChanges
 * attaches the handlers and UnsubscribeInventoryModelChanges detaches the same ones, so the two
 * calls belong in pairs: C# event += adds a handler again on each call, and a doubled subscribe
 * would refresh each widget twice per event. Each handler reads PlayerStats.readOnly afresh when
 * it fires and pushes the current bag, plus the active item's id, into its widget. Changes to the
 * frames bag or the active frame refresh two widgets: the frames widget and the action-frames
 * widget.
 */
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.Inventory;
using Mellemex.Utils;
using System.Collections.Generic;
using System.Linq;

	public class InventoryModelObserver
	{
		/// <summary>
		/// Fed from the game config's action items of type Frames, not from an inventory bag alone.
		/// </summary>
		private ActionItemsWidget _actionFramesWidget;
		private ExpiredGoodsWidget _framesWidget;
		private ExpiredGoodsWidget _hatsWidget;
		private ExpiredGoodsWidget _iconsWidget;
		private EffectsWidget _effectsWidget;

		public InventoryModelObserver(ExpiredGoodsWidget framesWidget, ExpiredGoodsWidget hatsWidget, 
		                              ExpiredGoodsWidget iconsWidget, EffectsWidget effectsWidget, ActionItemsWidget actionItemsWidget)
		{
			_framesWidget = framesWidget;
			_hatsWidget = hatsWidget;
			_iconsWidget = iconsWidget;
			_effectsWidget = effectsWidget;
			_actionFramesWidget = actionItemsWidget;
		}

		/// <summary>
		/// Sources that are null at this moment are skipped and are not attached later, even if the
		/// inventory or profile is created afterwards.
		/// </summary>
		public void SubscribeInventoryModelChanges()
		{
			SubscribeToIconsChanges();
			SubscribeToEffectsChanges();
			SubscribeToFramesChanges();
			SubscribeToHatsChanges();
		}

		public void UnsubscribeInventoryModelChanges()
		{
			UnsubscribeFromFramesChanges();
			UnsubscribeFromHatsChanges();
			UnsubscribeFromIconsChanges();
			UnsubscribeFromEffectsChanges();
		}

		private void SubscribeToIconsChanges()
		{
			if (PlayerStats.readOnly.inventory != null)
			{
				PlayerStats.readOnly.inventory.iconsBag.onBagChanged += UpdateIconsWidgetData;
			}
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveIconChanged += UpdateIconsWidgetData;
			}
		}

		private void SubscribeToEffectsChanges()
		{
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveEffectChanged += UpdateEffectsWidgetData;
			}
		}

		private void SubscribeToFramesChanges()
		{
			if (PlayerStats.readOnly.inventory != null)
			{
				PlayerStats.readOnly.inventory.framesBag.onBagChanged += UpdateFramesWidgetData;
				// One frames event drives both frame widgets, so the two handlers must be added
				// and removed together.
				PlayerStats.readOnly.inventory.framesBag.onBagChanged += UpdateActionFramesWidgetData;
			}
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveFrameChanged += UpdateFramesWidgetData;
				PlayerStats.readOnly.profile.onActiveFrameChanged += UpdateActionFramesWidgetData;
			}
		}

		private void SubscribeToHatsChanges()
		{
			if (PlayerStats.readOnly.inventory != null)
			{
				PlayerStats.readOnly.inventory.hatsBag.onBagChanged += UpdateHatsWidgetData;
			}
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveHatChanged += UpdateHatsWidgetData;
			}
		}

		private void UnsubscribeFromEffectsChanges()
		{
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveEffectChanged -= UpdateEffectsWidgetData;
			}
		}

		private void UnsubscribeFromIconsChanges()
		{
			if (PlayerStats.readOnly.inventory != null)
			{
				PlayerStats.readOnly.inventory.iconsBag.onBagChanged -= UpdateIconsWidgetData;
			}
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveIconChanged -= UpdateIconsWidgetData;
			}
		}

		private void UnsubscribeFromFramesChanges()
		{
			if (PlayerStats.readOnly.inventory != null)
			{
				// Removing a handler that was never added is a no-op for C# events, so
				// unsubscribing after a skipped subscribe does no harm.
				PlayerStats.readOnly.inventory.framesBag.onBagChanged -= UpdateFramesWidgetData;
				PlayerStats.readOnly.inventory.framesBag.onBagChanged -= UpdateActionFramesWidgetData;
			}
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveFrameChanged -= UpdateFramesWidgetData;
				PlayerStats.readOnly.profile.onActiveFrameChanged -= UpdateActionFramesWidgetData;
			}
		}

		private void UnsubscribeFromHatsChanges()
		{
			if (PlayerStats.readOnly.inventory != null)
			{
				PlayerStats.readOnly.inventory.hatsBag.onBagChanged -= UpdateHatsWidgetData;
			}
			if (PlayerStats.readOnly.profile != null)
			{
				PlayerStats.readOnly.profile.onActiveHatChanged -= UpdateHatsWidgetData;
			}
		}

		private void UpdateHatsWidgetData()
		{
			// With no active hat the widget gets a null id, which it receives as the value for no
			// hat being equipped.
			var activeHat = PlayerStats.readOnly.profile.GetActiveHat();

			_hatsWidget.UpdateData(PlayerStats.readOnly.inventory.hatsBag, activeHat != null ? activeHat.id : null);
		}

		private void UpdateFramesWidgetData()
		{
			var activeFrame = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.GetActiveFrame() : null;

			// A missing inventory or profile is passed on as a null bag or a null id rather than
			// skipping the update.
			_framesWidget.UpdateData(PlayerStats.readOnly.inventory != null ? PlayerStats.readOnly.inventory.framesBag : null, activeFrame != null ? activeFrame.id : null);
		}

		private void UpdateActionFramesWidgetData()
		{
			var activeActionFrame = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.GetActiveActionFrame() : null;
			// The action frame is identified by its itemId, the same key EquipActionFrame matches
			// against the ids of owned frames.
			var activeActionItemId = activeActionFrame != null ? activeActionFrame.itemId : null;

			// When action items are disabled, the widget is not touched and keeps whatever data it
			// last received.
			if (GameConfig.instance.actionItemsEnabled)
			{
				// Only the first set of type Frames is used; with no such set the method returns
				// before updating the widget.
				var actionItemsSet = GameConfig.instance.actionItemsConfig.actionItemsSets.Find(c => c.type == Artifact.Type.Frames);
				var actionItemsList = new List<ActionItemReadOnly>();

				if (actionItemsSet == null) return;

				// Collects the read-only view of each configured action item into a new list,
				// leaving the config's own list unchanged.
				foreach (var actionItem in actionItemsSet.actionItems)
				{
					actionItemsList.Add(actionItem.readOnly);
				}

				// The ids of newly received frames are passed along with the player's owned
				// frames.
				var actionItemsNewIdsList = PlayerStats.readOnly.inventory.newItemConfig.newFramesItemList;
				var playerFrames = PlayerStats.readOnly.inventory.framesBag.goods.ToList();

				_actionFramesWidget.UpdateData(actionItemsList, playerFrames, activeActionItemId, actionItemsNewIdsList);
			}
		}

		private void UpdateEffectsWidgetData()
		{
			// The effects widget takes the whole effects inventory and is given no separate active
			// id.
			_effectsWidget.UpdateData(PlayerStats.readOnly.effectsInventory);
		}

		private void UpdateIconsWidgetData()
		{
			var activeIcon = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.GetActiveIcon() : null;

			_iconsWidget.UpdateData(PlayerStats.readOnly.inventory != null ? PlayerStats.readOnly.inventory.iconsBag : null, activeIcon != null ? activeIcon.id : null);
		}
	}
