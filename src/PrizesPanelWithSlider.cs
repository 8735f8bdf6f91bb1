/*
 * Prize panel that asks its required horizontal scroller to recompute pages after the base panel
 * has created the product views.
 */
using Kiss.Basic;
using UnityEngine;
using Mellemex.Utils;

[RequireComponent(typeof(Kiss.UI.HorizontalScroller))]
public class PrizesPanelWithSlider : PrizesPanel
{
	Kiss.UI.HorizontalScroller _horizontalScroller;

	public override void Initialize(PrizesBasic prizes)
	{
		base.Initialize(prizes);
		_horizontalScroller.UpdatePagesLayout();
	}

	/// <summary>
	/// Caches the scroller that RequireComponent guarantees, so Initialize can use it.
	/// </summary>
	protected void Awake()
	{
		_horizontalScroller = GetComponent<Kiss.UI.HorizontalScroller>();
	}

}
