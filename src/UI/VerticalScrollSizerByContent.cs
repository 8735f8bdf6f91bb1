/*
 * Shows only the child of the scroll content whose index matches the page reported by the
 * horizontal pager and hides the others. It then sets the viewport height to the content's
 * measured height, so the view fits the shown page. The same fit runs once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class VerticalScrollSizerByContent : MonoBehaviour
    {
        [SerializeField] private HorizontalPager _horizontalPager;

        private ScrollRect _scrollRect;
        private float _pageHeight;

        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
            _horizontalPager.onPageChanged += OnPageChanged;
        }

        private void OnPageChanged(int index)
        {
            int childCount = _scrollRect.content.childCount;

            for (int i = 0; i < childCount; i++)
            {
                if (i == index)
                {
                    _scrollRect.content.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    _scrollRect.content.GetChild(i).gameObject.SetActive(false);
                }
            }

            FitScrollSizeByContent();
        }

        private void Start()
        {
            FitScrollSizeByContent();
        }

        private void FitScrollSizeByContent()
        {
            // The rebuild runs before the rect is read, so the height reflects the children just
            // toggled rather than the previous page's layout.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
            _pageHeight = _scrollRect.content.rect.size.y;
            _scrollRect.viewport.sizeDelta = new Vector2(_scrollRect.viewport.sizeDelta.x, _pageHeight);
        }
    }
}
