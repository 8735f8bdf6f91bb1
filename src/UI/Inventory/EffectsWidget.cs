/*
 * Builds the three effect-category headers and an effects list panel that animates open beneath
 * them. Init creates one CategoryView per type from the config catalogue, the player's owned bag
 * and the new-effect ids. Pressing the open header collapses the panel; pressing another expands
 * it and fills EffectsListWidget with that category. Expand and collapse animate the
 * RectTransform's top and bottom offsets in a coroutine on CoroutinesHost. _expandInProgress and
 * _lastExpand keep animations from overlapping. Disabling the widget unselects all, collapses and
 * resets the background to index 0.
 */
using Kiss.Config;
using Kiss.Effects;
using Kiss.Stats;
using Kiss.Utils.UI;
using Mellemex.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kiss.UI.Inventory
{
	public class EffectsWidget : MonoBehaviour, IExpandable
	{
		[SerializeField] CategoryView _categoryPrefab;
		[SerializeField] RectTransform _categoryContentTransform;
		[SerializeField] EffectsListWidget _effectsListWidget;
		[SerializeField] RectTransform _rectTransform;
		[SerializeField] FadeGroup _fades;

		[SerializeField] float _expandDuration = 0.25f;
		float _expandingSpeedCoef = 10;
		float _collapsedOffsetMinValue;
		/// <summary>
		/// Nullable so CacheCollapsedOffsetValues can tell whether the collapsed layout has been
		/// recorded. It is set once and never cleared.
		/// </summary>
		float? _collapsedOffsetMaxValue;
		float _expandedOffsetMaxValue = -30;
		float _expandedOffsetMinValue = -400;
		[SerializeField] BackgroundSwitchHelper _background;
		ExpandType _lastExpand = ExpandType.Collapse;
		bool _expandInProgress = false;
		List<CategoryView> categories = new List<CategoryView>();
		/// <summary>
		/// Categories get indices 1, 2 and 3 in creation order, each used as a background index.
		/// OnDisable resets to index 0.
		/// </summary>
		int _lastIndex = 1;
		const int ZERO_LINE_HEIGHT = -180;
		const int SINGLE_LINE_HEIGHT = 190;
		public Easing.EasingType easing;

		/// <summary>
		/// Null while no category is open.
		/// </summary>
		EffectType? _activeCategory;

		private void OnDisable()
		{
			// Collapse only acts when fully expanded and not animating.
			_effectsListWidget.UnselectAll(true);
			Collapse();
			_background.SetBackground(0);
		}

		public void Init(ActiveEffect roomEnterEquippedEffect, ActiveEffect roomExitEquippedEffect, ActiveEffect moveToCenterEquippedEffect)
		{
			InitCategory(EffectType.RoomEnter, roomEnterEquippedEffect);
			InitCategory(EffectType.RoomExit, roomExitEquippedEffect);
			InitCategory(EffectType.MoveToCenter, moveToCenterEquippedEffect);
		}

		void InitCategory(EffectType effectType, ActiveEffect equippedEffect)
		{
			System.Collections.ObjectModel.ReadOnlyCollection<EffectItemReadOnly> allItemsBag = null;
			System.Collections.ObjectModel.ReadOnlyCollection<EffectInventoryItem> inInventoryBag = null;
			List<string> newEffectIdList = null;
			switch (effectType)
			{
				case EffectType.RoomEnter:
					allItemsBag = GameConfig.instance.effects.roomEnter;
					inInventoryBag = PlayerStats.readOnly.effectsInventory.roomEnterBag;
					newEffectIdList = PlayerStats.readOnly.effectsInventory.newEffectItemConfig.newRoomEnterEffectList;
					break;
				case EffectType.RoomExit:
					allItemsBag = GameConfig.instance.effects.roomExit;
					inInventoryBag = PlayerStats.readOnly.effectsInventory.roomExitBag;
					newEffectIdList = PlayerStats.readOnly.effectsInventory.newEffectItemConfig.newRoomExitEffectList;
					break;
				case EffectType.MoveToCenter:
					allItemsBag = GameConfig.instance.effects.moveToCenter;
					inInventoryBag = PlayerStats.readOnly.effectsInventory.moveToCenterBag;
					newEffectIdList = PlayerStats.readOnly.effectsInventory.newEffectItemConfig.newMoveToCenterEffectList;
					break;
				default:
					break;
			}

			AddCategoryData(effectType, allItemsBag, inInventoryBag, equippedEffect, newEffectIdList);
		}

		void OnCategoryPressed(CategoryView.CategoryInfo category)
		{
			// Pressing the open category again closes the panel; pressing another switches the
			// panel to it.
			if (_activeCategory == category.type)
			{
				Collapse();
				_activeCategory = null;
			}
			else
			{
				Expand(category);
				SetActiveCategory(category);
				_activeCategory = category.type;
			}
		}

		public void AddCategoryData(EffectType categoryType,
									System.Collections.ObjectModel.ReadOnlyCollection<EffectItemReadOnly> allItemsBag,
									System.Collections.ObjectModel.ReadOnlyCollection<EffectInventoryItem> inInventoryBag,
									ActiveEffect activeEffect,
									List<string> newEffectsIdList)
		{
			// Each effect type is added once, so repeated Init calls keep the existing headers.
			if (CategoryInited(categoryType))
			{
				return;
			}

			// An owned effect is new when its effectId as text is in the list; effectId 5 is new
			// if the list holds "5".
			foreach (var item in inInventoryBag)
			{
				item.isNew = newEffectsIdList.Find(i => i == item.effectId.ToString()) != null;
			}

			// The index is assigned, then _lastIndex is incremented for the next category.
			var categoryInfo = new CategoryView.CategoryInfo
			{
				type = categoryType,
				allItemsBag = allItemsBag,
				inInventoryBag = inInventoryBag,
				activeEffect = activeEffect,
				onCategoryItemPressed = OnCategoryPressed,
				index = _lastIndex++
			};

			var categoryView = Instantiate(_categoryPrefab, _categoryContentTransform);
			categoryView.SetData(categoryInfo);
			categories.Add(categoryView);
			categoryView.SetData(categoryInfo);
			categoryView.onCategoryPressed += OnCategoryPressed;
		}

		public void SetActiveCategory(CategoryView.CategoryInfo category)
		{
			_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _categoryContentTransform.rect.width);

			// && binds tighter than ||, so headers are restyled unless an expansion is still
			// running. The pressed header hides its backgrounds and the others show the inactive
			// one.
			if (_lastExpand == ExpandType.Expand && !_expandInProgress || _lastExpand == ExpandType.Collapse)
			{
				foreach (var categoryView in categories)
				{
					if (categoryView.effectType == category.type)
					{
						categoryView.HideBackground();
					}
					else
					{
						categoryView.ShowBackground(false);
					}
				}
			}

			// The list widget gets list copies of the catalogue and owned bags, plus the profile's
			// active effect for this type.
			_effectsListWidget.SetData(category.allItemsBag.ToList(), category.inInventoryBag.ToList(), PlayerStats.readOnly.profile.GetActiveEffect(category.type), category.newGoodIdList);
		}

		public void UpdateData(EffectsInventoryReadOnly inventory)
		{
			// Only the category shown in the list widget is refreshed, while every header receives
			// its new bag.
			switch (_effectsListWidget.activeCategory)
			{
				case EffectType.RoomEnter:
					_effectsListWidget.UpdateData(inventory.roomEnterBag, EffectType.RoomEnter, GetActiveItemId(EffectType.RoomEnter));
					break;
				case EffectType.RoomExit:
					_effectsListWidget.UpdateData(inventory.roomExitBag, EffectType.RoomExit, GetActiveItemId(EffectType.RoomExit));
					break;
				case EffectType.MoveToCenter:
					_effectsListWidget.UpdateData(inventory.moveToCenterBag, EffectType.MoveToCenter, GetActiveItemId(EffectType.MoveToCenter));
					break;
			}

			foreach (var category in categories)
			{				
				switch (category.type)
				{
					case EffectType.RoomEnter:
						category.UpdateInventoryInfo(inventory.roomEnterBag);
						break;
					case EffectType.RoomExit:
						category.UpdateInventoryInfo(inventory.roomExitBag);
						break;
					case EffectType.MoveToCenter:
						category.UpdateInventoryInfo(inventory.moveToCenterBag);
						break;
				}
			}
		}

		public void Expand(CategoryView.CategoryInfo category)
		{
			// Also runs while the first expansion from collapsed is still animating. The
			// background and target height then follow the newly pressed category.
			if (!_expandInProgress || _lastExpand == ExpandType.Collapse)
			{
				_background.SetBackground(category.index);
				_expandedOffsetMaxValue = GetMaxOffset(category.allItemsBag.Count);
				// Already fully expanded: Expand() below will not animate, so the top edge jumps
				// straight to the new category's height.
				if (_lastExpand == ExpandType.Expand && !_expandInProgress)
				{
					_rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, _expandedOffsetMaxValue);
				}
				Expand();
			}
		}

		public void Expand()
		{
			if (_lastExpand == ExpandType.Collapse && !_expandInProgress)
			{
				CoroutinesHost.StartCoroutine(Expand(ExpandType.Expand));
				_fades.Show();
			}
		}

		public void Collapse()
		{
			if (_lastExpand == ExpandType.Expand && !_expandInProgress)

			{
				foreach (var category in categories)
				{
					category.ShowBackground(true);
				}

				_background.FadeBackground();
				CoroutinesHost.StartCoroutine(Expand(ExpandType.Collapse));
				_effectsListWidget.UnselectAll(false);
				_fades.Fade();
			}
		}

		int GetMaxOffset(int linesAmount)
		{
			// Three items per row, rounded up. 0 items gives -180, 1–3 give 10, 4–6 give 200, and
			// 7 gives 390.
			return ZERO_LINE_HEIGHT + SINGLE_LINE_HEIGHT * ((linesAmount + 2)/3);
		}

		bool CategoryInited(EffectType categoryType) => categories.Find(x => x.type == categoryType) != null;

		string GetActiveItemId(EffectType type)
		{

			var activeEffect = PlayerStats.readOnly.profile.GetActiveEffect(type);
			// An empty string stands for no active effect.
			return activeEffect != null ? activeEffect.effectId.ToString() : string.Empty;
		}

		IEnumerator Expand(ExpandType expand) 
		{
			_expandInProgress = true;
			// The coroutine caches the collapsed offsets before the first step, so the nullable
			// max offset has a value in GetMaxOffset.
			CacheCollapsedOffsetValues();
			float t = 0;
			int steps = 25;
			// Each step advances t by 1/25 and waits _expandDuration/25 seconds, which is 0.01 s
			// at the default 0.25.
			var wait = new WaitForSeconds(_expandDuration / steps);
			do
            {
				t += 1f / steps;
				UpdateExpanding(expand, t);
				yield return wait;
			} while (t <= 1);
			// State is updated only after the loop, so Expand and Collapse ignore calls until the
			// animation finishes.
			_lastExpand = expand;
			_expandInProgress = false;
		}

		void CacheCollapsedOffsetValues()
		{
			// The offsets from before the first animation become the collapsed endpoints for every
			// later expand and collapse.
			if (_collapsedOffsetMaxValue == null)
			{
				_collapsedOffsetMaxValue = _rectTransform.offsetMax.y;
				_collapsedOffsetMinValue = _rectTransform.offsetMin.y;
			}
		}

		void UpdateExpanding(ExpandType expanding, float t)
        {
			_rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, GetMaxOffset(expanding, t));
			_rectTransform.offsetMin = new Vector2(_rectTransform.offsetMin.x, GetMinOffset(expanding, t));
		}

		float GetMinOffset(ExpandType expanding, float t)
		{
			// A collapse runs the same easing backwards, so t = 0 starts at the expanded offset.
			float per = expanding == ExpandType.Expand ? t : 1 - t;
			return Easing.Get(per, _collapsedOffsetMinValue, _expandedOffsetMinValue, easing);
		}

		float GetMaxOffset(ExpandType expanding, float t)
		{
			float per = expanding == ExpandType.Expand ? t : 1 - t;
			return Easing.Get(per, (float)_collapsedOffsetMaxValue, _expandedOffsetMaxValue, easing);
		}
	}
}
