/*
 * Inventory widget for frame goods. Pressing the empty placeholder leads to the league screen, and
 * pressing an item opens the inventory item popup. When action items are enabled, the incoming bag
 * is filtered before the base widget displays it. Both press handlers act only while the current
 * screen is an InventoryScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.UI;
using UnityEngine;
using Kiss.Stats;
using Kiss.Config;
using Mellemex.Utils;

public class FramesWidget : Kiss.UI.Inventory.ExpiredGoodsWidget
{
    public override void OnPlaceholderPressed()
    {
        var screen = UIManager.instance.currentScreen as Kiss.UI.Inventory.InventoryScreen;

        if (screen != null)
        {
            screen.GoToLeagueScreen();
        }
    }

    public override void OnItemPressed(ExpiredGoodReadOnly item, RectTransform rect)
    {
        var screen = UIManager.instance.currentScreen as Kiss.UI.Inventory.InventoryScreen;

        if (screen != null)
        {
            screen.ShowInventoryItemPopup(item, rect);
        }
    }

    public override void SetData(InventoryBagReadOnly bag, string activeGoodId, List<string> newGoodIdList)
    {
        // When action items are disabled, the bag passes through unchanged.
        var inventoryBag = (GameConfig.instance.actionItemsEnabled) ? CleanDublicatedBags(bag) : bag;
        base.SetData(inventoryBag, activeGoodId, newGoodIdList);
    }

    /// <summary>
    /// Builds a new bag without any good whose id matches an action item in the Frames set, copying
    /// each kept good. For bag goods a, b and c with Frames action item b, the result holds a and
    /// c. The bag is returned as is when it is null or empty, or when the Frames set or its item
    /// list is missing.
    /// </summary>
    InventoryBagReadOnly CleanDublicatedBags(InventoryBagReadOnly bag)
    {
        var allActionFrames = GameConfig.instance.actionItemsConfig.actionItemsSets
            .Find(c => c.type == Artifact.Type.Frames);
        if (GameConfig.instance.actionItemsConfig != null && bag != null && bag.goods.Count > 0
            && allActionFrames != null && allActionFrames.actionItems != null)
        {
            var goods = bag.goods.ToList()
                .FindAll(g => allActionFrames.actionItems.Find(i => i.itemId == g.id) == null);
            var inventoryBag = new InventoryBag();
            inventoryBag.type = bag.type;
            inventoryBag.goods = new List<ExpiredGood>();
            foreach (var good in goods)
            {
                inventoryBag.goods.Add(new ExpiredGood(good));
            }
            return inventoryBag.readOnly;
        }
        return bag;
    }
}
