/*
 * Read-only view over an InventoryItem. Every getter goes through _inventoryItem, which casts the
 * wrapped object with as and yields null for any object that is not an InventoryItem. isAnimated
 * defers to the item's own rule instead of repeating it.
 */
using System.Collections.ObjectModel;

using Kiss.Utils;

namespace Kiss.Artifacts
{
    public class InventoryItemReadOnly : ArtifactReadOnly
    {
        public InventoryItemReadOnly() : base() 
        {

        }

        public bool splitSex
        {
            get
            {
                return _inventoryItem.splitSex;
            }
        }

        public ReadOnlyCollection<string> languages
        {
            get
            {
                // Wraps the item's live list without copying it, so later changes show through.
                return _inventoryItem.languages.AsReadOnly();
            }
        }

        public int idleAnimationFramesCount
        {
            get
            {
                return _inventoryItem.idleAnimationFramesCount;
            }
        }

        public int specialAnimationFramesCount
        {
            get
            {
                return _inventoryItem.specialAnimationFramesCount;
            }
        }

        public bool isInverse
        {
            get
            {
                return _inventoryItem.isInverse;
            }
        }

        public bool isAnimated
        {
            get
            {
                return _inventoryItem.isAnimated;
            }
        }

        protected InventoryItem _inventoryItem
        {
            get
            {
                return _object as InventoryItem;
            }
        }
    }
}
