/*
 * Displays one action frame in the inventory grid. It reuses the base view's icon, checkmark and
 * rarity handling, and looks up rarity and the static icon in the inventory frames config by the
 * item's itemId. It also loads a second remote image of the action artwork, built from a URL
 * template. Animator booleans carry the received, equipped and focused states. Focusing shows the
 * button panel at once, while unfocusing hides it half a second later in a coroutine that a later
 * focus cancels.
 */
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using System.Collections;
using UnityEngine;

namespace Kiss.UI.Inventory
{
	public class ActionItemView : BaseGoodView<ActionItemReadOnly>
	{
		[SerializeField] protected Animator _animator;
		[SerializeField] GameObject _buttons;
		[SerializeField] public Timer timer;
		[SerializeField] GameObject _lockImage;
		[SerializeField] RemoteRawImage _actionRemoteIcon;

		public bool isSelected { get; private set; }

		ActionInventoryItem _inventoryActionItem;

		public override uint GetRarityId()
		{
			// Rarity comes from the frames-group entry whose id matches the item's itemId. The
			// base SetData calls this after Setup to pick the rarity background.
			InventoryItem invInfo = GameConfig.instance.inventory.framesGroup.items.Find(i => i.id == item.itemId);
			return invInfo.rarity;
		}

		protected override string GetStaticUrl(ActionItemReadOnly item)
		{
			var config = GameConfig.instance.inventory;
			return config.GetFrameStaticUrl(item.itemId, PlayerStats.readOnly.profile.gender);
		}

		public void Equip()
		{
			// Equipping is handed to the current screen only when it is an InventoryScreen; on any
			// other screen this does nothing.
			var screen = UIManager.instance.currentScreen as InventoryScreen;
			if (screen != null)
			{
				screen.EquipActionFrame(item);
			}
		}
		public void ShowPreviewDialog()
		{
			// The dialog gets the previewed item, the owned copy if this view holds one, an
			// ExpiredGood built from the config entry's id, type and rarity, and the equipped
			// frame (null when none is active).
			var parameters = new PreviewActionFrameDialog.ShowParameters();
			parameters.previewActionItem = item;
			parameters.inIventoryActionItem = _inventoryActionItem == null ? null : _inventoryActionItem.readOnly;
			var invwentoryItem = GameConfig.instance.inventory.framesGroup.items.Find(i => i.id == item.itemId);
			parameters.actionItemExpiredGood = new ExpiredGood() { id = invwentoryItem.id, type = invwentoryItem.type, rarity = invwentoryItem.rarity };
			var activeAction = PlayerStats.readOnly.profile.GetActiveActionFrame();
			parameters.equippedActionItem = activeAction == null ? null : activeAction.readOnly;
			UIManager.instance.ShowDialog<PreviewActionFrameDialog>(parameters);
		}

		public void ShowHowToGetDialog()
		{
			KissUI.instance.OpenHowToGetActionFramesDialog();
		}

		public void MarkRecieved(bool state)
		{
			// The lock image shows only while the item is not yet received.
			var status = !state;
			_lockImage.SetActive(status);
			_animator.SetBool("Recieved", state);
		}

		public void MarkEquipped(bool state)
		{
			_animator.SetBool("Equipped", state);
		}

		public void FocusView()
		{
			// Stops a pending WaitAndHideCanvas from an earlier UnfocusView, so the buttons are
			// not hidden right after being shown again.
			StopAllCoroutines();
			_animator.SetBool("Focused", true);
			_buttons.SetActive(true);
		}

		public void UnfocusView()
		{
			StartCoroutine(WaitAndHideCanvas());
			_animator.SetBool("Focused", false);
		}

		IEnumerator WaitAndHideCanvas()
		{
			float heuristicsCanvasSwitchingTime = 0.5f;
			yield return new WaitForSeconds(heuristicsCanvasSwitchingTime);
			_buttons.SetActive(false);
		}

		protected override void Setup()
		{
			base.Setup();
			// The template's {id} and {resolution} placeholders get the action id and the current
			// resolution name; for example, actionId 12 replaces "{id}" with "12".
			var url = GameConfig.instance.actionItemsConfig.GetActionImagesTemplateUrl(Artifact.Type.Frames);
			url = url.Replace("{id}", item.actionId.ToString());
			url = url.Replace("{resolution}", Kiss.Utils.Resolution.currentName);
			_actionRemoteIcon.Load(url);
		}

		public void ChangeSelectedState()
		{
			// Drives the same Focused flag as FocusView, but leaves the button panel as it is.
			isSelected = !isSelected;
			_animator.SetBool("Focused", isSelected);
		}
	}
}
