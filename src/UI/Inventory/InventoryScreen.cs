/*
 * View model for the inventory screen. When the screen is shown, it fills the profile part of the
 * view first and then the inventory. It turns equip requests into PlayerStats calls: hats and
 * icons toggle off when the chosen item is already active, while frames and effects are always
 * activated. It also hands screen changes to the loading screen.
 */
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Stats;
using Kiss.UI.Leagues;
using Mellemex.Utils;
using System.Collections;
using UnityEngine;
using System.Linq;
using Kiss.Effects;

namespace Kiss.UI.Inventory
{
	[ScreenResource("InventoryScreen", typeof(InventoryScreenView))]
	public class InventoryScreen : AScreenViewModel<InventoryScreenView>
	{
		public InventoryScreen() : base()
		{
		}

		/// <summary>
		/// Back navigation is always allowed from this screen.
		/// </summary>
		public override bool canGoBack { get { return true; } }

		public override IEnumerator OnShowing(ProgressState state, object parameter = null)
		{
			_view.InitProfile();

			_view.InitInventory();

			yield break;
		}

		public void ShowInventoryItemPopup(ExpiredGoodReadOnly good, RectTransform rectTransform)
		{
			_view.ShowInventoryItemPopup(good, rectTransform);
		}

		/// <summary>
		/// No toggle here: picking the active frame again re-activates it and still returns its id.
		/// </summary>
		public string EquipFrame(ExpiredGoodReadOnly good)
		{
			_game.playerStats.ActivateFrame(good);
			return good.id;
		}

		/// <summary>
		/// Returns the id that is now active. Choosing hat "a" while "a" is active removes it and
		/// returns null; choosing "b" activates it and returns "b".
		/// </summary>
		public string EquipHat(ExpiredGoodReadOnly good)
		{
			var activeHat = _game.playerStats.profile.GetActiveHat();
			if (activeHat != null && activeHat.id == good.id)
			{
				_game.playerStats.DeactivateHat();
				return null;
			}

			_game.playerStats.ActivateHat(good);
			return good.id;
		}

		public string EquipIcon(ExpiredGoodReadOnly good)
		{
			var activeIcon = _game.playerStats.profile.GetActiveIcon();
			if (activeIcon != null && activeIcon.id == good.id)
			{
				_game.playerStats.DeactivateIcon();
				return null;
			}

			_game.playerStats.ActivateIcon(good);
			return good.id;
		}

		public void EquipEffect(EffectItemReadOnly effect)
		{
			_game.playerStats.ActivateEffect(effect);
		}

		public void EquipActionFrame(ActionItemReadOnly actionFrame)
		{
			// Find returns null when no owned frame has the action item's itemId, and that value
			// is passed on to ActivateFrame unchanged.
			var frame = PlayerStats.readOnly.inventory.framesBag.goods.ToList().Find(i => i.id == actionFrame.itemId);
			_game.playerStats.ActivateFrame(frame);
		}

		public void ShowPreviousScreen()
		{
			FunctionalTask task = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
			// The second argument is true only when the previous screen, one step back, is not
			// cached.
			LoadingScreen.instance.Show(task, !UIManager.instance.IsPreviousScreenCached(1), false);
		}

		public void GoToLeagueScreen()
		{
			FunctionalTask task = new FunctionalTask(UIManager.instance.ShowScreenAsync<LeaguesScreen>);
			// Same pattern for the leagues screen: the flag depends on whether LeaguesScreen is
			// already cached.
			LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<LeaguesScreen>(), false);
		}
	}
}
