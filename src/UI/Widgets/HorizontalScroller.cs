/*
 * Lays out the active direct children of the ScrollRect content from left to right with fixed
 * spacing, sizes the content to fit them and scrolls back to the start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	[RequireComponent(typeof(ScrollRect))]
	public class HorizontalScroller : MonoBehaviour
	{
		[SerializeField]
		private float _spacing;

		private ScrollRect _scrollRect;

		public void UpdatePagesLayout()
		{
			if (_scrollRect == null)
			{
				_scrollRect = GetComponent<ScrollRect>();
			}
			RectTransform content = _scrollRect.content;
			float x = 0;
			// Each page is pinned to the left anchor and pivot. With widths 300 and 300 and
			// spacing 20, the pages land at 0 and 320 and the content becomes 620 wide; inactive
			// pages take no space.
			foreach (RectTransform page in content)
			{
				if (!page.gameObject.activeSelf)
				{
					continue;
				}
				page.anchorMin = new Vector2(0, page.anchorMin.y);
				page.anchorMax = new Vector2(0, page.anchorMax.y);
				page.pivot = new Vector2(0, page.pivot.y);
				page.anchoredPosition = new Vector2(x, page.anchoredPosition.y);
				x += page.sizeDelta.x + _spacing;
			}
			content.sizeDelta = new Vector2(Mathf.Max(0, x - _spacing), content.sizeDelta.y);
			_scrollRect.horizontalNormalizedPosition = 0;
		}
	}
}
