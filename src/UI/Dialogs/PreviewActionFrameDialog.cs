/*
 * Previews an action frame on the player's slot and lets the player equip it. OnShow waits for the
 * base dialog, then reads ShowParameters. The view's buttons depend on whether the item is in the
 * inventory and whether the equipped item has the same itemId as the preview.
 */
using System;
using System.Collections;
using Kiss.Artifacts;
using Mellemex.Utils;
using Kiss.ActionItems;
using Kiss.Stats;

namespace Kiss.UI.Dialogs
{
	[DialogResource("PreviewActionFrameDlg", typeof(PreviewActionFrameDialogView))]
	public class PreviewActionFrameDialog : ADialog<PreviewActionFrameDialogView>
	{
		Action _onEquip;
		ActionItemReadOnly _previewItem;
		ActionInventoryItem _equippedItem;

		public override bool queued {
			get { return false; }
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));

			if (parameter != null && parameter is ShowParameters)
			{
				var p = parameter as ShowParameters;

				bool isActionItemInventory = p.inIventoryActionItem != null;
				bool isActionItemEquiped = p.equippedActionItem != null && p.equippedActionItem.itemId == p.previewActionItem.itemId;
				_view.ShowButtons(isActionItemInventory, isActionItemEquiped);

				_onEquip = p.onEquip;
				_previewItem = p.previewActionItem;
				_view.InitPlayerSlot(_game.playerStats.profile, p.actionItemExpiredGood);
				_view.PlayEffect(true);
			}
		}

		public void Equip()
		{
			// Equipping is left to the caller's callback; nothing happens without one.
			if (_onEquip != null)
			{
				_onEquip();
			}
		}

		public void HowToGet()
		{
			SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetActionFramesDialog ();
		}

		/// <summary>
		/// These getters read the item stored by OnShow, so OnShow must have received
		/// ShowParameters first.
		/// </summary>
		public int GetActionId()
		{
			return _previewItem.actionId;
		}

		public string GetItemId()
		{
			return _previewItem.itemId;
		}

		public Artifact.Type GetItemType()
		{
			return _previewItem.itemType;
		}

		public class ShowParameters
		{
			public ActionItemReadOnly previewActionItem;
			public ActionInventoryItemReadOnly equippedActionItem;
			public ActionInventoryItemReadOnly inIventoryActionItem;
			public ExpiredGood actionItemExpiredGood;
			public Action onEquip;
		}
	}
}
