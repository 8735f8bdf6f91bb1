/*
 * Read-only view over an Artifact that exposes its id, type and rarity. EstimatedGoodReadOnly,
 * ExpiredGoodReadOnly and InventoryItemReadOnly extend it for the subclasses.
 */
using System;

using Kiss.Utils;

namespace Kiss.Artifacts
{
    public class ArtifactReadOnly : ReadOnlyBase<Artifact>
    {
        public ArtifactReadOnly() : base()
        {

        }

        public string id
        {
            get
            {
                return _object.id;
            }
        }

        public Artifact.Type type
        {
            get
            {
                return _object.type;
            }
        }

        public uint rarity
        {
            get
            {
                return _object.rarity;
            }
        }
    }
}
