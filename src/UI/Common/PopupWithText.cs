/*
 * A popup with arrow that shows a text at a given rect. It can optionally be raised above other
 * UI, and it runs a stored callback when hidden.
 */
using System;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Common
{
	public class PopupWithText : PopupWithArrow
	{
		[SerializeField]
		private Text _description;

		private Action _onHideCallBack;

		public void Show(Rect point, string text, bool showTop = false, Action onHideCallback = null)
		{
			if (showTop)
			{
				SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(gameObject);
			}
			_description.text = text;
			Show(point);
			// The callback is replaced on every Show, with null by default, and not cleared by
			// Hide.
			_onHideCallBack = onHideCallback;
		}

		public override void Hide()
		{
			// Pulled back even if Show did not raise it.
			SingletonMonoBehaviour<UIManager>.instance.PullUIBack(gameObject);
			if (_onHideCallBack != null)
				_onHideCallBack();
			base.Hide();
		}
	}
}
