/*
 * Marks the current page by setting the animator bool "selected" to true on that tab and false on
 * all others. Null tabs are skipped, the page count is ignored, and nothing changes while the
 * component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI
{
	public class AnimatorPageIndexView : IPagerIndexView
	{
		private const string selectedParameter = "selected";

		public List<Animator> animatorTabs = new List<Animator>();

		public override void SetPagesCount(int count)
		{
		}

		public override void SetCurrentPage(int index)
		{
			if (!enabled)
			{
				return;
			}
			for (int i = 0; i < animatorTabs.Count; i++)
			{
				if (animatorTabs[i] != null)
				{
					animatorTabs[i].SetBool(selectedParameter, i == index);
				}
			}
		}
	}
}
