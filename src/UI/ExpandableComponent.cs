/*
 * Animates a RectTransform between a collapsed and an expanded pair of offsets, and defines a fade
 * controller backed by a CanvasGroup. Expand and Collapse each start a coroutine that steps t from
 * 0 to 1 and maps it through Easing onto offsetMin and offsetMax. Collapse plays the same curve
 * backwards. With _useCurrentAsCollapse set, Start replaces the collapsed offsets with the
 * layout's current values, so a call made before Start uses the serialized ones. Earlier
 * coroutines are not stopped, so overlapping calls each keep writing the offsets on every step.
 */
using System.Collections;
using Kiss.UI;
using Mellemex.Utils;
using UnityEngine;

public class ExpandableComponent : MonoBehaviour, IExpandable {

    [SerializeField] RectTransform _rectTransform;
    [Header("collapsed offset")]
    [Tooltip("Соответствует полям Right и Bottom компонента RectTransform")]
    [SerializeField] Vector2 _collapsedOffsetMinValue;
    [Tooltip("Соответствует полям -Left и -Top компонента RectTransform")]
    [SerializeField] Vector2 _collapsedOffsetMaxValue;

    [Header("expanded offset")]
    [SerializeField] [Tooltip("Соответствует полям Right и Bottom компонента RectTransform")] Vector2 _expandedOffsetMinValue;
    [SerializeField] [Tooltip("Соответствует полям -Left и -Top компонента RectTransform")] Vector2 _expandedOffsetMaxValue;

    [Tooltip("Кэширует текущие параметры RectTransform во время инициализации компонента и использует их как дальнейшее значение CollapsedOffset")]
    [SerializeField] bool _useCurrentAsCollapse;
    [SerializeField] float _duration = 1f;
    [SerializeField] int _steps = 15;

    public Easing.EasingType easing;

    public void Expand()
    {
        StartCoroutine(Expand(ExpandType.Expand));
    }

    public void Collapse()
    {
        StartCoroutine(Expand(ExpandType.Collapse));
    }

    void Start()
    {
        CacheCollapsedOffsetValues();
    }

    IEnumerator Expand(ExpandType expand)
    {
        // Each step waits duration / steps seconds; with the defaults 1 and 15 that is about 0.067
        // s.
        var wait = new WaitForSeconds(_duration / _steps);
        float t = 0;
        // The offsets are written at the current t before it grows by 1/steps, and the loop
        // continues while t <= 1; float rounding of the accumulated steps decides whether exactly
        // t = 1 is written.
        do
        {
            UpdateExpanding(expand,t);
            t += 1.0f / _steps;
            yield return wait;
        } while (t <= 1);
    }

    void UpdateExpanding(ExpandType expand, float t)
    {
        // Collapsing maps t to 1 - t, so the expanded-at-1 curve runs in reverse; e.g. t = 0.2
        // while collapsing evaluates the easing at 0.8.
        t = expand == ExpandType.Expand ? t : 1f - t;
        _rectTransform.offsetMin = new Vector2(Easing.Get(t, _collapsedOffsetMinValue.x, _expandedOffsetMinValue.x, easing), Easing.Get(t, _collapsedOffsetMinValue.y, _expandedOffsetMinValue.y, easing));
        _rectTransform.offsetMax = new Vector2(Easing.Get(t, _collapsedOffsetMaxValue.x, _expandedOffsetMaxValue.x, easing), Easing.Get(t, _collapsedOffsetMaxValue.y, _expandedOffsetMaxValue.y, easing));
    }

    void CacheCollapsedOffsetValues()
    {
        if (_useCurrentAsCollapse)
        {
            _collapsedOffsetMaxValue = _rectTransform.offsetMax;
            _collapsedOffsetMinValue = _rectTransform.offsetMin;
        }
    }

    void TestExpand()
    {
        StartCoroutine(_TestExpand());
    }

    IEnumerator _TestExpand()
    {
        while (true)
        {
            yield return CoroutinesHost.StartCoroutine(Expand(ExpandType.Expand));
            yield return CoroutinesHost.StartCoroutine(Expand(ExpandType.Collapse));
        }
    }
}

namespace Kiss.UI
{
    /// <summary>
    /// Fades through the CanvasGroup on the same object, fetched on first access and cached; the
    /// timing of the appear and disappear ramps comes from IAppearController.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupAppearController : Kiss.Utils.IAppearController
    {
        protected CanvasGroup _canvasGroupRef;
        protected CanvasGroup _canvasGroup
        {
			get
			{
				if (_canvasGroupRef == null)
				{
					_canvasGroupRef = GetComponent<CanvasGroup>();
				}

				return _canvasGroupRef;
			}

        }

		protected override float _alpha
		{
			get
			{
				return _canvasGroup.alpha;
			}
			set
			{
				_canvasGroup.alpha = value;
			}
		}
    }
}
