/*
 * Base for shop list scrolls. It holds a typed data list, a serialized VerticalScroller and a tab
 * button set by subclasses; Enable and Disable switch the whole object on or off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI.Shop
{
	public abstract class BaseListScroll<T> : MonoBehaviour, IShopScrollList
	{
		[SerializeField]
		private VerticalScroller _verticalScroller;

		protected List<T> data = new List<T>();

		public VerticalScroller verticalScroller
		{
			get { return _verticalScroller; }
		}

		public AnimatedTabButton tabButton { get; protected set; }

		public void Enable()
		{
			gameObject.SetActive(true);
		}

		public void Disable()
		{
			gameObject.SetActive(false);
		}
	}
}
