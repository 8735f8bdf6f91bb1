/*
 * Pairs a magic box config entry with its store product metadata. MagicBoxPack reads the pack's
 * sku, its id and the localized price from it.
 */
using Kiss.Config;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Kiss.UI.Dialogs.MagicBoxes
{
    public class MagicBoxPackData
    {
        public MagicBox pack;
        public ProductMetadata storeMetadata;

        public MagicBoxPackData(MagicBox pack, ProductMetadata metadata)
        {
            this.pack = pack;
            this.storeMetadata = metadata;
        }
    }
}
