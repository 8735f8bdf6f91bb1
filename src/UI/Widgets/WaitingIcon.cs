/*
 * Shows or hides its object; activeSelf ignores the parents' state.
 */
using UnityEngine;

namespace Kiss.UI
{
	public class WaitingIcon : MonoBehaviour
	{
		public bool isVisible
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}
	}
}
