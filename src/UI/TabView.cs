/*
 * Shows one container per toggle. Each toggle's on state switches the container at the same index
 * on or off and sets the toggle's animator "Hide" bool to the opposite.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Kiss.UI
{
    public class TabView : MonoBehaviour
    {
        [SerializeField]
        private Toggle[] _toggles;
        [SerializeField]
        private GameObject[] _containers;

        public void SelectTab(int tab)
        {
            // Indexes at or past the toggle count are ignored.
            if(tab >= _toggles.Length)
                return;

            _toggles[tab].isOn = true;
        }

        void Start()
        {
            for (int i = 0; i < _toggles.Length; i++)
            {
                var toggle = _toggles[i];
                // A per-iteration copy is needed because the lambda would otherwise see the final
                // value of the shared loop variable.
                int i1 = i;
                // Applies each toggle's starting state before listening for changes.
                ToggleOnChange(toggle, i);
                toggle.onValueChanged.AddListener(delegate { ToggleOnChange(toggle, i1); });
            }
        }

        private void ToggleOnChange(Toggle toggle, int i)
        {
            Animator targetAnimator = toggle.GetComponent<Animator>();
            if (targetAnimator != null)
            {
                targetAnimator.SetBool("Hide", !toggle.isOn);
            }

            _containers[i].SetActive(toggle.isOn);

        }
    }
}
