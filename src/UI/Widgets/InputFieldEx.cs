/*
 * Input field that can flash its target graphic in a warning color a set number of times; it skips
 * the flash when there is no graphic or the object is inactive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class InputFieldEx : InputField
	{
		[SerializeField]
		private Color _blinkColor = new Color(1f, 0f, 0f);

		[SerializeField]
		private int _blinksCount = 3;

		[SerializeField]
		private float _blinkTime = 0.15f;

		private Coroutine _blinkCoroutine;

		private Color _normalColor;

		public void Blink()
		{
			if (targetGraphic == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			// A repeat call stops the running flash but keeps the color saved on the first call,
			// because the graphic may be showing the blink color at that moment.
			if (_blinkCoroutine != null)
			{
				StopCoroutine(_blinkCoroutine);
			}
			else
			{
				_normalColor = targetGraphic.color;
			}
			_blinkCoroutine = StartCoroutine(BlinkRoutine(_normalColor));
		}

		private IEnumerator BlinkRoutine(Color normalColor)
		{
			// Each blink spans two waits, so 3 blinks of 0.15 s take 0.9 s before the saved color
			// stays.
			for (int i = 0; i < _blinksCount; i++)
			{
				targetGraphic.color = _blinkColor;
				yield return new WaitForSeconds(_blinkTime);
				targetGraphic.color = normalColor;
				yield return new WaitForSeconds(_blinkTime);
			}
			_blinkCoroutine = null;
		}
	}
}
