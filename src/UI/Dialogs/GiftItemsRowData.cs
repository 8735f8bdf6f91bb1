/*
 * Scroll element data for a gift row. It holds the gift ids to show and reports the type string
 * "GiftItemsRow". maxItemsCount names 3 as the row size.
 */
using System.Collections.Generic;

namespace Kiss.UI.Dialogs
{
    public class GiftItemsRowData : IScrollElementData
    {
        public const int maxItemsCount = 3;
        public List<uint> giftIds;
            
        public GiftItemsRowData(List<uint> giftIds)
        {
            this.giftIds = giftIds;
        }

        public override string type { get { return "GiftItemsRow"; } }
    }
}
