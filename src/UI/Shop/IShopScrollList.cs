/*
 * Contract for a shop list exposing its scroller, its tab button and a way to switch it on and
 * off.
 */
namespace Kiss.UI.Shop
{
	public interface IShopScrollList
	{
		VerticalScroller verticalScroller { get; }

		AnimatedTabButton tabButton { get; }

		void Enable();

		void Disable();
	}
}
