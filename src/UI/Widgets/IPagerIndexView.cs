/*
 * Base for views that show a pager's page count and current page.
 */
using UnityEngine;

namespace Kiss.UI
{
	public abstract class IPagerIndexView : MonoBehaviour
	{
		public abstract void SetPagesCount(int count);

		public abstract void SetCurrentPage(int index);
	}
}
