/*
 * Shows an integer in a text label; assigning count rewrites the text and deactivates the object
 * whenever the value is zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI {
    public class Counter : MonoBehaviour {
        [SerializeField]
        Text _counterText;

        public int count {
            set {
                UpdateCount(value);
            }
        }

        void UpdateCount(int count) {
            _counterText.text = count.ToString();
            gameObject.SetActive(count != 0);
        }
    }
}
