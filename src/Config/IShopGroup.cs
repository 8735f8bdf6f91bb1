/*
 * Shop group contract that exposes only a name.
 */
namespace Kiss.Config
{
	public interface IShopGroup
	{
		string name { get; }
	}
}
