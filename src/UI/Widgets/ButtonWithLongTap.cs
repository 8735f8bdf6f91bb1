/*
 * Button whose click listener, added in Awake, raises onTap only while the component is enabled.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class ButtonWithLongTap : Button
	{
		public UnityEvent onTap = new UnityEvent();

		protected override void Awake()
		{
			base.Awake();
			onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			if (enabled)
			{
				onTap.Invoke();
			}
		}
	}
}
