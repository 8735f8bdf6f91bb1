/*
 * Inventory widget for hats that sends placeholder presses to the league screen and item presses
 * to the inventory item popup; nothing happens unless the current screen is an InventoryScreen.
 */
using Kiss.Artifacts;
using Kiss.Stats;
using Kiss.UI;
using UnityEngine;

public class HatsWidget : Kiss.UI.Inventory.ExpiredGoodsWidget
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
}
