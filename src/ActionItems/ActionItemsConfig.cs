/*
 * Looks up action item entries in sets grouped by artifact type, and builds image and animation
 * URLs from each set's templates. Every item lookup goes through FindActionItem, which returns
 * null while the GameConfig actionItemsEnabled flag is off. GetCurrentActionItem also reads the
 * player's active goods from PlayerStats, so it needs both singletons in place.
 */
using Kiss.Artifacts;
using Kiss.Config;
using Newtonsoft.Json;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Kiss.ActionItems
{
	public class ActionItemsConfig
	{
		public List<ActionItemsSet> actionItemsSets;

		public ActionItemsConfig() { }

		public ActionItemsConfig(List<ActionItemsSet> actionItemsSets)
		{
			this.actionItemsSets = actionItemsSets;
		}

		/// <summary>
		/// Returns the matching item or null, with the same warning rules as FindActionItem.
		/// </summary>
		public ActionItem GetActionItem(Artifact good)
		{
			return FindActionItem(good);
		}

		public ActionItem GetCurrentActionItem()
		{
			if (!SingletonMonoBehaviour<GameConfig>.instance.actionItemsEnabled)
				return null;

			// Only the first active good of type Frames is used; if there is none, the player has
			// no current action item.
			ExpiredGoodReadOnly frameInfo = ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile.activeGoods.FirstOrDefault(x => x.type == Artifact.Type.Frames);
			if (frameInfo == null)
				return null;

			return FindActionItem(new Artifact(frameInfo));
		}

		public ActionItemsSet GetItemsSetByType(Artifact.Type targetType)
		{
			return actionItemsSets.Find(s => s.type == targetType);
		}

		public string GetActionImagesUrl(Artifact good)
		{
			var currentSet = actionItemsSets.Find(x => x.type == good.type);
			if (currentSet == null)
				return string.Empty;

			// Example: template "img/{id}" with actionId 7 gives "img/7?v=1".
			var actionId = FindActionItem(good).actionId.ToString();
			// ?v=1 - it's a workaround because client downloader
			// converts %2F to / and server gives 404 then
			return currentSet.staticImagesTemplate.Replace("{id}", actionId) + "?v=1";
		}

		public string GetActionImagesTemplateUrl(Artifact.Type type)
		{
			var currentSet = actionItemsSets.Find(x => x.type == type);
			if (currentSet == null)
				return string.Empty;

			return currentSet.staticImagesTemplate + "?v=1";
		}

		public string GetActionAnimationsTemplateUrl(Artifact good)
		{
			var currentSet = actionItemsSets.Find(x => x.type == good.type);
			if (currentSet == null)
				return string.Empty;

			return currentSet.staticAnimationsTemplate;
		}

		public string GetActionAnimationsTemplateUrl(Artifact.Type type)
		{
			var currentSet = actionItemsSets.Find(x => x.type == type);
			if (currentSet == null)
				return string.Empty;

			return currentSet.staticAnimationsTemplate;
		}

		/// <summary>
		/// True only while action items are enabled and the good's id is listed in the set for its
		/// type.
		/// </summary>
		public bool IsActionItem(Artifact good)
		{
			return FindActionItem(good) != null;
		}

		public bool AccessToAction()
		{
			return GetCurrentActionItem() != null;
		}

		/// <summary>
		/// The set is chosen by the good's type and the item by its id. A warning is logged only
		/// when a set for that type exists but does not list the id, so goods of types without a
		/// set return null silently.
		/// </summary>
		private ActionItem FindActionItem(Artifact good)
		{
			ActionItem actionItem = null;
			ActionItemsSet actionItemSet = null;
			if (SingletonMonoBehaviour<GameConfig>.instance.actionItemsEnabled && this.actionItemsSets != null)
			{
				actionItemSet = this.actionItemsSets.Find(x => x.type == good.type);
				if (actionItemSet != null)
				{
					actionItem = actionItemSet.actionItems.Find(x => x.itemId == good.id);
				}
			}
			if (actionItemSet != null && actionItem == null)
			{
				Debug.LogWarning("ActionItem with id=" + good.id + " not found in config!");
			}
			return actionItem;
		}
	}
}
