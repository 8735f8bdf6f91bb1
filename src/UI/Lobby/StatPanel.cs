/*
 * Shows a count in a text field, formatted by ToStringShort; the property is write-only, and the
 * value is not stored.
 */
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Lobby
{
    public class StatPanel : MonoBehaviour
    {
        [SerializeField]
        private ImageEx _icon;

        [SerializeField]
        private Text _countText;

        public ulong count
        {
            set
            {
                _countText.text = value.ToStringShort();
            }
        }
    }
}
