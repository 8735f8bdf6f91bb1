/*
 * Toggle carrying two integer tags and a label reference for callers.
 */
using UnityEngine.UI;

namespace Kiss.UI
{
	public class TogglePlus : Toggle
	{
		public int parameter;

		public int category;

		public Text label;
	}
}
