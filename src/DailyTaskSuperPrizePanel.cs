/*
 * Shows the daily-task super prize: its first product in the product view and, when goods are
 * present, the player's avatar in a frame. An empty or missing list of products or goods hides its
 * own view along with the plus icon.
 */
using Kiss.Basic;
using Kiss.Stats;
using Kiss.UI;
using Mellemex.Utils;
using UnityEngine;

public class DailyTaskSuperPrizePanel : MonoBehaviour
{
    [SerializeField] private GameObject _plusIcon;
    [SerializeField] private GameObject _frame;
    [SerializeField] private PlayerAvatar _playerAvatar;
    [SerializeField] private ProductViewAdditionalImage _productViewAdditionalImage;

    public void Initialize(PrizesBasic superPrize)
    {
        if (superPrize.products == null || superPrize.products.Count == 0)
        {
            _productViewAdditionalImage.gameObject.SetActive(false);
            _plusIcon.SetActive(false);
        }
        else
        {
            _productViewAdditionalImage.Initialize(superPrize.products[0]);
        }

        if (superPrize.goods == null || superPrize.goods.Count == 0)
        {
            _frame.SetActive(false);
            _plusIcon.SetActive(false);
        }
        else
        {
            // The frame stays visible without an avatar when no avatar component is wired or no
            // profile is loaded.
            if (_playerAvatar != null && PlayerStats.readOnly.profile != null)
            {
                _playerAvatar.LoadAvatar(PlayerStats.readOnly.profile.photo);
            }
        }
    }
}
