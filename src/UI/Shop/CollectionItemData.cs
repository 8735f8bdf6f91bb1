/*
 * Data for one collection row in the shop scroll list: its type key, callbacks the row view raises
 * for buy, buy-one and preview presses, the player's profile and collection, the config collection
 * and group, and cost and points multipliers.
 */
using Kiss.UI.Rarity;
using Kiss.Player;

namespace Kiss.UI.Shop
{
	public class CollectionItemData : IScrollElementData
	{
		public override string type { get { return "CollectionItem"; } }

		public System.Action<CollectionItemView> onBuyPressed;
		public System.Action<CollectionItemView> onBuyOnePressed;
		public System.Action<CollectionItemView> onPreviewPressed;
		public System.Action<CollectionItemView> onCollectionActionPreviewPressed;
		public ProfileReadOnly profile;
		public CollectionReadOnly profileCollection;
		public Config.Collection collection;
		public Config.CollectionGroup collectionGroup;
		public float costMultiplier;
		public float pointsMultiplier;
	}
}
