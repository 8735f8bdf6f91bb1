/*
 * Moves the dialog's back panel, once hiding starts, from its anchored start position toward the
 * centre of a rect returned by the offers controller. InitializeCustomAnimation must be called
 * before OnHide to capture that rect; without a rect OnHide never sets the flag, and Update leaves
 * the panel still.
 */
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	public class CustomVisualizationDialogView<T> : AnimatedAppearDialogView<T> where T : IDialogViewModel
	{
		[SerializeField] private RectTransform _dialogBack;

		private RectTransform _target;
		private bool _isAnimated;
		private float _time;
		private Vector2 _beginValue;

		private float _targetPositionX;
		private float _targetPositionY;
		private const float _animatedTime = 0.5f;

		public void InitializeCustomAnimation()
		{
			_target = SingletonMonoBehaviour<OffersController>.instance.GetAnimationRT();
			if (_target == null)
			{
				return;
			}

			_beginValue = _dialogBack.anchoredPosition;

			if (_target != null)
			{
				var targetRect = _target.GetScreenRect();
				var dialogViewRect = _dialogBack.GetScreenRect();
				// Each axis stores the centre of the target rect minus the centre of the panel
				// rect; these values become the final anchored position.
				_targetPositionX = targetRect.x + targetRect.width / 2 - (dialogViewRect.x + dialogViewRect.width / 2);
				_targetPositionY = targetRect.y + targetRect.height / 2 - (dialogViewRect.y + dialogViewRect.height / 2);
			}
		}

		public override void OnHide()
		{
			if (_target != null)
			{
				_isAnimated = true;
			}
			base.OnHide();
		}

		protected void Update()
		{
			if(_isAnimated)
			{
				_time += Time.deltaTime;
				// Elapsed time over 0.5 s is clamped to 0..1, e.g. 0.1 s gives 0.2 of the way.
				var progress = Mathf.Clamp01(_time / _animatedTime);
				_dialogBack.anchoredPosition = new Vector2(Mathf.Lerp(_beginValue.x, _targetPositionX, progress), Mathf.Lerp(_beginValue.y, _targetPositionY, progress));
			}
		}
	}
}
