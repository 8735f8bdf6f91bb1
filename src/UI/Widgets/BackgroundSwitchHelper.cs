/*
 * Keeps one of several fade backgrounds visible. SetBackground switches instantly and records the
 * index, and FadeBackground animates from the recorded one back to the first.
 */
using System.Collections.Generic;
using Kiss.Utils.UI;
using UnityEngine;

namespace Kiss.UI
{
	public class BackgroundSwitchHelper : MonoBehaviour
	{
		[SerializeField]
		private List<IFadeComponent> _backgrounds = new List<IFadeComponent>();

		private int _current;

		public void SetBackground(int index)
		{
			// Out-of-range indices leave every background and the recorded index untouched.
			if (index < 0 || index >= _backgrounds.Count)
			{
				return;
			}
			for (int i = 0; i < _backgrounds.Count; i++)
			{
				if (i == index)
				{
					_backgrounds[i].ShowImmidiately();
				}
				else
				{
					_backgrounds[i].FadeImmidiately();
				}
			}
			_current = index;
		}

		public void FadeBackground()
		{
			// When the first background is already showing there is nothing to animate.
			if (_current == 0 || _current >= _backgrounds.Count)
			{
				return;
			}
			_backgrounds[_current].Fade();
			_backgrounds[0].Show();
			_current = 0;
		}
	}
}
