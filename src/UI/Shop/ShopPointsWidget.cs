/*
 * Shows a points reward using the configured sprite and a caption prefixed with a plus, so 25
 * displays as "+25".
 */
using Kiss.Config;
using Kiss.Player;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kiss.UI.Shop
{
    public class ShopPointsWidget : MonoBehaviour
    {
        [SerializeField] private ImageEx _icon;
        [SerializeField] private Text _caption;
        [SerializeField] private Sprite _pointsSprite;

        public void Show(int points)
        {
            _icon.sprite = _pointsSprite;
            _caption.text = "+" + points;
        }
    }
}
