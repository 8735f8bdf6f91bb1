/*
 * Switches a serialized Graphic's color between two inspector-set colors, both white by default;
 * the Graphic must be assigned before either call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class ColorChanger : MonoBehaviour
	{
		[SerializeField]
		private Graphic _graphic;

		[SerializeField]
		private Color _startColor = Color.white;

		[SerializeField]
		private Color _endColor = Color.white;

		public void ShowStartColor()
		{
			_graphic.color = _startColor;
		}

		public void ShowEndColor()
		{
			_graphic.color = _endColor;
		}
	}
}
