/*
 * Shows a bank pack that carries album stickers. Before the base pack data is applied, it loads
 * the sticker's small image and count from the pack's sale bonus and toggles a marker for other
 * bonus products. Pressing the sticker icon opens a hint popup at the icon's screen rect, showing
 * the sticker product name.
 */
using System.Linq;
using Kiss;
using Kiss.Config;
using Kiss.Utils;
using Kiss.UI;
using Kiss.UI.Common;
using Kiss.UI.CoinsStore;
using UnityEngine;
using UnityEngine.UI;

public class AlbumBankPack : BankPack
{
    [SerializeField] private RemoteRawImage _stickerIcon;
    [SerializeField] private Text _stickerCount;
    [SerializeField] private PopupWithText _hintPopup;
    [SerializeField] private GameObject _moreRewardObject;

    public void SetDataWithSticker(BankPackData pack)
    {
        SetStickerIcon(pack);
        SetData(pack, Mellemex.Utils.SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform);
    }

    public void OnAlbumStickerIconPressed()
    {
        _hintPopup.Show(_stickerIcon.rectTransform.GetScreenRect(), Mellemex.Utils.SingletonMonoBehaviour<GameConfig>.instance.GetProductName(ProductType.AlbumsSticker));
    }

    private void SetStickerIcon(BankPackData pack)
    {
        var stickerItem = pack.pack.saleBonus.products.Find(x => x.productId == ProductType.AlbumsSticker);
        // With no sticker entry in the bonus, the icon and count keep whatever they showed before.
        if (stickerItem != null)
        {
            _stickerIcon.Load(Mellemex.Utils.SingletonMonoBehaviour<GameConfig>.instance.GetProductImageUrl(stickerItem.productId, ProductSize.small));
            _stickerCount.text = stickerItem.count.ToString();
        }
        var moreRewards = pack.pack.saleBonus.products.Where(x => x.productId != ProductType.AlbumsSticker).ToList();
        // The marker is shown only when at least one bonus product is not a sticker.
        _moreRewardObject.SetActive(moreRewards.Count != 0);
    }
}
