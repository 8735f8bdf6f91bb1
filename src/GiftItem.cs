/*
 * Shows one gift's image, loaded from the URL the game config gives for its id; Clear hides and
 * resets it so an owner can pool and reuse it.
 */
using Kiss.Config;
using Kiss.UI;
using Mellemex.Utils;
using UnityEngine;

public class GiftItem : MonoBehaviour
{
    [SerializeField] private RemoteRawImage _giftImage;

    public void Initialize(uint giftId)
    {
        if (SingletonMonoBehaviour<GameConfig>.instance.gifts != null)
        {
            _giftImage.Load(SingletonMonoBehaviour<GameConfig>.instance.gifts.GetGiftImageUrl(giftId.ToString()));
        }
    }

    public void Clear()
    {
        gameObject.SetActive(false);
        _giftImage.Reset();
    }
}
