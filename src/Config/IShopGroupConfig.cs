/*
 * Marker for a shop group config, typed by its group.
 */
namespace Kiss.Config
{
	public interface IShopGroupConfig<TGroup> where TGroup : IShopGroup
	{
	}
}
