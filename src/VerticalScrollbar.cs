/*
 * Drives a custom scrollbar handle for a ScrollRect each frame. The handle height is the viewport
 * height scaled by the viewport-to-content ratio, and its position follows the content's anchored
 * y; both move by lerps scaled by frame time. Each scroll event sets the animator's Show flag and
 * starts a coroutine that clears it once the scroll velocity is zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class VerticalScrollbar : MonoBehaviour
{
	[SerializeField] ScrollRect _scrollRect;
	[SerializeField] RectTransform _handleRect;

	RectTransform _viewportRect;
	RectTransform _contentRect;

	Animator animator;

	enum Direction
	{
		ToTop,
		ToBottom
	}

	[SerializeField] private Direction direction;

	/// <summary>
	/// UpdateHandler only raises this value, so content that shrinks keeps the old height until
	/// ResetBar is called.
	/// </summary>
	private float _maxContentHeight;

	private float speedOfHandleScale = 10;
	private float speedOfHandleMove = 5;

	public void ResetBar()
	{
		_maxContentHeight = _contentRect.sizeDelta.y;
	}

	void Awake()
	{
		_scrollRect.onValueChanged.AddListener(OnValueChanged);
		_viewportRect = _scrollRect.viewport;
		_contentRect = _scrollRect.content;
		animator = GetComponent<Animator>();

		if (direction == Direction.ToBottom)
		{
			_handleRect.anchorMin = new Vector2(_handleRect.anchorMin.x, 1);
			_handleRect.anchorMax = new Vector2(_handleRect.anchorMax.x, 1);
			_handleRect.pivot = new Vector2(_handleRect.pivot.x, 1);
		}
		else
		{
			_handleRect.anchorMin = new Vector2(_handleRect.anchorMin.x, 0);
			_handleRect.anchorMax = new Vector2(_handleRect.anchorMax.x, 0);
			_handleRect.pivot = new Vector2(_handleRect.pivot.x, 0);
		}

		_maxContentHeight = _contentRect.sizeDelta.y;
	}

	void Update()
	{
		UpdateHandler();
	}

	void OnValueChanged(Vector2 newVal)
	{
		animator.SetBool("Show", true);
		// Every scroll event starts another coroutine, and each one waits for the velocity to
		// reach zero.
		StartCoroutine(HideScrollbar());
	}

	void UpdateHandler()
	{
		if (_contentRect.sizeDelta.y > _maxContentHeight)
		{
			_maxContentHeight = _contentRect.sizeDelta.y;
		}

		// For example, a 400 viewport with 1600 content gives a fill of 0.25 and a 100-unit
		// handle. Content shorter than the viewport gives more than the viewport height, which is
		// clamped below.
		float fillPercent = _viewportRect.rect.height / _maxContentHeight;
		float newHandleHeight = Mathf.Abs(_viewportRect.rect.height * fillPercent);

		if (newHandleHeight < 0)
			newHandleHeight = 0;

		if (newHandleHeight > _viewportRect.rect.height)
			newHandleHeight = _viewportRect.rect.height;

		_handleRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
			Mathf.Lerp(_handleRect.sizeDelta.y, newHandleHeight, Time.deltaTime * speedOfHandleScale));

		float maxContentPos = _viewportRect.rect.height - _handleRect.sizeDelta.y;

		// The scroll fraction is the content y divided by the scrollable range, or 1 if there is
		// no range. For example, y 600 over the range 1600 - 400 = 1200 gives 0.5.
		float contentPosPercent =
			Mathf.Abs(_maxContentHeight - _viewportRect.rect.height) > 0f
				? _contentRect.anchoredPosition.y / Mathf.Abs(_maxContentHeight - _viewportRect.rect.height)
				: 1;

		float newHandlePos = -maxContentPos * contentPosPercent;

		if (direction == Direction.ToBottom && newHandlePos > 0 || direction == Direction.ToTop && newHandlePos < 0)
			newHandlePos = 0;

		float handleMaxRangeForPosition = _viewportRect.rect.height - Mathf.Abs(newHandleHeight);

		newHandlePos = Mathf.Clamp(newHandlePos, -handleMaxRangeForPosition, handleMaxRangeForPosition);

		_handleRect.anchoredPosition = new Vector2(_handleRect.anchoredPosition.x,
			Mathf.Lerp(_handleRect.anchoredPosition.y, newHandlePos, Time.deltaTime * speedOfHandleMove));
	}

	IEnumerator HideScrollbar()
	{
		while (_scrollRect.velocity != Vector2.zero)
		{
			yield return new WaitForEndOfFrame();
		}

		animator.SetBool("Show", false);
	}
}
