/*
 * Keeps one PagerToggle per pager page under this panel, creating or destroying instances to match
 * SetPagesCount. It lights the current page's toggle and raises onTogglePressed with that toggle's
 * index when one is clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI {
    
    public class PagerTogglePanel : IPagerIndexView {
        public event Action<int> onTogglePressed;

        [SerializeField]
        private GameObject _pagerTogglePrefab;
        List<PagerToggle> _toggles = new List<PagerToggle>();

        public override void SetPagesCount(int count) {
            // Only the missing toggles are created; existing ones are reused.
            for (int i = _toggles.Count; i < count; i++) {
                var pagerToggle = Instantiate(_pagerTogglePrefab.gameObject).GetComponent<PagerToggle>();
                pagerToggle.transform.SetParent(transform, false);
                 _toggles.Add(pagerToggle);

                if (pagerToggle.GetComponent<Button>() == false) {
                    pagerToggle.gameObject.AddComponent<Button>();
                }

                // The index is looked up at click time, so it stays correct after toggles are
                // removed from the end.
                pagerToggle.GetComponent<Button>().onClick.AddListener(() => {
                    if (onTogglePressed != null) {
                        onTogglePressed(_toggles.IndexOf(pagerToggle));
                    }
                });
            }

            // Surplus toggles are destroyed from the end, and the selection goes back to page 0.
            if (count < _toggles.Count) {
                while (count < _toggles.Count) {
                    PagerToggle toggle = _toggles[_toggles.Count - 1];
                    _toggles.RemoveAt(_toggles.Count - 1);
                    DestroyImmediate(toggle.gameObject);
                }
                SetCurrentPage(0);
            }
            // The first toggle is turned on after every call, whether or not another page is
            // current.
            if (_toggles.Count > 0) {
                _toggles[0].SetOn(true);
            }

            // Rebuilding now lays out new toggles in this same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        public override void SetCurrentPage(int index) {
            if(index < 0 || index > _toggles.Count) {
                return;
            }

            for (int i = 0; i < _toggles.Count; i++) {
                _toggles[i].SetOn(i == index);
            }
        }
    }
}
