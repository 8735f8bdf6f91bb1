/*
 * Keeps a pulse timer that OnEnable and Reset place at the end of the grow-then-narrow cycle while
 * restoring unit scale. Animate rewinds a timer that is past the grow phase. With defaults 0.1 and
 * 0.3, a timer at 0.4 becomes 0.1 × (1 − 0.3/0.3) = 0.
 */
using System;
using UnityEngine;

namespace Kiss.UI.Effects
{
	[Obsolete("MiniPulseAnimator is deprecated, please use FlyingItemsTarget instead.")]
	public class MiniPulseAnimator : MonoBehaviour
	{
		[SerializeField]
		private float _growScale = 2f;

		[SerializeField]
		private float _growTime = 0.1f;

		[SerializeField]
		private float _narrowTime = 0.3f;

		private float _time = 100f;

		public void Animate()
		{
			if (this._time > this._growTime)
			{
				this._time = this._growTime * (1f - (this._time - this._growTime) / this._narrowTime);
			}
		}

		public void Reset()
		{
			base.transform.localScale = Vector3.one;
			this._time = this._growTime + this._narrowTime;
		}

		private void OnEnable()
		{
			this._time = this._growTime + this._narrowTime;
			base.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
}
