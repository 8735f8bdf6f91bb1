/*
 * ExpiredGoodView subclass adding a private extended flag.
 */
using Kiss.UI.Shop;

namespace Kiss.UI.Inventory {
  public class ExpandableExpiredGoodView : ExpiredGoodView {
    private bool extended;
  }
}
