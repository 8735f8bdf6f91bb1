/*
 * Pairs a configured VIP pack with its store metadata so that a VipPack card can show its title
 * and prices.
 */
using Kiss.Config;
using UnityEngine.Purchasing;

namespace Kiss.UI.Vip
{
  public class VipPackData
  {
    public VipPacksInfo pack;
    public ProductMetadata storeMetadata;

    public VipPackData(VipPacksInfo pack, ProductMetadata metadata)
    {
      this.pack = pack;
      this.storeMetadata = metadata;
    }
  }
}
