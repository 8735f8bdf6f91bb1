/*
 * Shows a localized "Level N" label and hides it when level is zero, though the text is still set
 * in that case. Hide turns the label off.
 */
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Shop
{
    public class ShopLevelWidget : MonoBehaviour
    {
        [SerializeField] private Text _levelText;

        public void Show(uint level)
        {
            _levelText.gameObject.SetActive(level != default(uint));
            _levelText.text = LocalizationData.instance.GetString("unity_reward_level", "Level {value}").Replace("{value}", level.ToString());
        }

        public void Hide()
        {
            _levelText.gameObject.SetActive(false);
        }
	}
}
