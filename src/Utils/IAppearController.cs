/*
 * Base for fading an object in and out by a linear alpha ramp run in Update; subclasses supply
 * where the alpha is stored.
 */
using UnityEngine;

namespace Kiss.Utils
{
	public abstract class IAppearController : MonoBehaviour
	{
		protected bool _visible = false;
		protected bool _animating = false;

		public float appearTime = 1f;
		public float disappearTime = 1f;
		public bool disabling = true;

		/// <summary>
		/// Setting visible starts the ramp; showing an inactive object activates it at alpha 0
		/// first.
		/// </summary>
		public bool visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
				_animating = true;
				if (_visible && !gameObject.activeSelf)
				{
					gameObject.SetActive(true);
					_alpha = 0f;
				}
			}
		}

		public bool isAnimating
		{
			get
			{
				return _animating;
			}
		}

		protected void Update()
		{
			if (_animating)
			{
				if (_visible)
				{
					// Alpha rises by 1/appearTime per second; e.g. appearTime 0.5 at 60 fps adds
					// about 0.033 per frame, stopping once past 1.
					float result = _alpha + 1f / appearTime * Time.deltaTime;
					if (result > 1f)
					{
						_animating = false;
					}
					_alpha = Mathf.Clamp01(result);
				}
				else
				{
					float result = _alpha - 1f / disappearTime * Time.deltaTime;
					if (result < 0f)
					{
						_animating = false;
						// With disabling set, a finished fade-out deactivates the object.
						if (disabling)
						{
							gameObject.SetActive(false);
						}
					}
					_alpha = Mathf.Clamp01(result);
				}
			}
		}

		protected abstract float _alpha
		{
			get;
			set;
		}
	}

}
