/*
 * Scene singleton that exposes its own RectTransform, fetched with GetComponent on each access.
 */
using UnityEngine;

namespace Mellemex.Utils.UI
{
	public class ScreenRect : SingletonMonoBehaviour<ScreenRect>
	{
		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}
	}
}
