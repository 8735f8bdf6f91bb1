/*
 * Flying item base that exposes its required CanvasGroup's alpha as a property, fetching the group
 * each time the object is enabled.
 */
using Kiss.Utils;
using UnityEngine;

namespace Kiss.UI.Effects
{
	[RequireComponent(typeof(CanvasGroup))]
	public class IFlyingItem : ValidateMonoBehaviour
	{
		private CanvasGroup _canvasGroup;

		public float alpha
		{
			get
			{
				return this._canvasGroup.alpha;
			}
			set
			{
				this._canvasGroup.alpha = value;
			}
		}

		private void OnEnable()
		{
			this._canvasGroup = base.GetComponent<CanvasGroup>();
		}

	}
}
