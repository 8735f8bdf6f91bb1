/*
 * Highlights one gift item above the shop during a tutorial and points a finger graphic at it,
 * then removes itself when the player buys gifts or the gifts-and-collections shop view hides.
 * Show moves the item to the TopUI layer with its own sorting canvas and subscribes to both
 * events; Hide unsubscribes, removes that canvas and destroys this object.
 */
using Kiss.UI;
using Kiss.Utils;
using UnityEngine;

public class BuyNGiftsTutorial : MonoBehaviour
{
    [SerializeField] private RectTransform _fingerRect;

    private GiftItemView _itemView;
    private Canvas _iconCanvas;
    private Kiss.UI.Shop.BuyNGiftsMenu _menu;

    public void Show(GiftItemView itemView, Kiss.UI.Shop.BuyNGiftsMenu menu)
    {
        _itemView = itemView;
        _itemView.gameObject.SetLayerRecursively(LayerMask.NameToLayer("TopUI"));

        _iconCanvas = _itemView.gameObject.AddComponent<Canvas>();
        _iconCanvas.overrideSorting = true;
        _iconCanvas.sortingLayerName = "MultiGiftsTutorial";
        _iconCanvas.sortingOrder = 1;

        // The finger is first matched to the item's world position, then nudged 5 right and 30
        // down in anchored units.
        _fingerRect.position = _itemView.transform.position;
        _fingerRect.anchoredPosition += new Vector2(5, -30);

        _menu = menu;
        _menu.onNGiftsPressed += OnBuyPressed;
        KissUI.instance.giftsAndCollectionsShop.view.onHide += Hide;
    }

    public void Hide()
    {
        // Needs Show to have run first, since _menu is only assigned there.
        _menu.onNGiftsPressed -= OnBuyPressed;
        KissUI.instance.giftsAndCollectionsShop.view.onHide -= Hide;

        if (_iconCanvas != null)
            Destroy(_iconCanvas);

        if (gameObject != null)
            Destroy(gameObject);
    }

    private void OnBuyPressed(GiftItemView itemView, uint count)
    {
        Hide();
    }
}
