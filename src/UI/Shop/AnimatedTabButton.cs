/*
 * Tab button whose object must also carry a Button and an Animator, as required by
 * RequireComponent. The caption reads and writes the TextWithImages text, and button and animator
 * call GetComponent on each access.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Shop
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(Animator))]
	public class AnimatedTabButton : MonoBehaviour
	{
		[SerializeField]
		private TextWithImages _caption;

		public string caption
		{
			get { return _caption.textWithImages; }
			set { _caption.textWithImages = value; }
		}

		public Button button
		{
			get { return GetComponent<Button>(); }
		}

		public Animator animator
		{
			get { return GetComponent<Animator>(); }
		}
	}
}
