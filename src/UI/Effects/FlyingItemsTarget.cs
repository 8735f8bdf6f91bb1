/*
 * Marks a UI element that flying items can land on, and pulses its scale when they arrive. Enabled
 * targets register in a static list that Find searches by itemsType. AddValue adds to the value of
 * a parent ValuePanel and starts a pulse. A pulse grows the scale to _growScale over _growTime and
 * then shrinks it back to 1 over _narrowTime, all driven by _time in Update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI.Effects
{
	public class FlyingItemsTarget : MonoBehaviour
	{
		/// <summary>
		/// Holds only enabled targets: OnEnable adds to it and OnDisable removes from it.
		/// </summary>
		private static readonly List<FlyingItemsTarget> _targets = new List<FlyingItemsTarget>();

		public string itemsType;

		[SerializeField]
		private float _growScale = 1.3f;

		[SerializeField]
		private float _growTime = 0.1f;

		[SerializeField]
		private float _narrowTime = 0.3f;

		/// <summary>
		/// Seconds into the current pulse. float.MaxValue means idle, because Update stops once
		/// _time is at least _growTime + _narrowTime.
		/// </summary>
		private float _time = float.MaxValue;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public static FlyingItemsTarget Find(string type)
		{
			// FindLast returns the most recently enabled target of that type when several are
			// active.
			return _targets.FindLast(x => x.itemsType == type);
		}

		public void WillAnimate()
		{
			ValuePanel panel = GetComponentInParent<ValuePanel>();
			if (panel != null)
			{
				panel.WillManuallyChangeValue();
			}
		}

		public void AddValue(long value)
		{
			ValuePanel panel = GetComponentInParent<ValuePanel>();
			if (panel != null)
			{
				panel.value += value;
			}
			Animate();
		}

		public void Animate()
		{
			// If the pulse is idle or shrinking, the pulse restarts at the point in the grow phase
			// with the same scale. With grow 0.1 and narrow 0.3, _time 0.25 is halfway through
			// shrinking, so scale is 1.15. It becomes 0.05, halfway through growing, which is also
			// 1.15. Idle clamps to 1 and starts at 0. A pulse that is still growing is left as it
			// is.
			if (_time > _growTime)
			{
				_time = _growTime * (1f - Mathf.Clamp01((_time - _growTime) / _narrowTime));
			}
		}

		private void OnEnable()
		{
			_targets.Add(this);
			// Resets to idle and normal scale, so a target disabled in mid-pulse does not resume
			// with a stale scale.
			_time = float.MaxValue;
			transform.localScale = Vector3.one;
		}

		private void OnDisable()
		{
			_targets.Remove(this);
			transform.localScale = Vector3.one;
		}

		private void Update()
		{
			if (_time >= _growTime + _narrowTime)
			{
				return;
			}
			_time += Time.deltaTime;
			// The first branch lerps 1 to _growScale during growth; the second lerps back to 1,
			// clamped by Lerp once _time passes the end.
			float scale = _time < _growTime
				? Mathf.Lerp(1f, _growScale, _time / _growTime)
				: Mathf.Lerp(_growScale, 1f, (_time - _growTime) / _narrowTime);
			// Z stays 1, so only the 2D size of the element changes.
			transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
