/*
 * Shows the player's Wheel of Fortune spin count through ValuePanel. It reads the count from the
 * profile's products and refreshes when products change.
 */
using Kiss.Stats;
using Mellemex.Utils;

namespace Kiss.UI
{
    public class WheelSpinsPanel : ValuePanel
    {
        protected override long GetValue()
        {
            if (PlayerStats.readOnly.profile != null)
                return (long)PlayerStats.readOnly.profile.GetProductsAmount(ProductType.WheelOfFortune);
            
            // Shows 0 while there is no profile.
            return 0;
        }
        
        protected override void SubscribeToValueUpdates()
        {
            PlayerStats.readOnly.onProductChanged += OnProductChanged;
        }

        protected override void UnsubscribeFromValueUpdates()
        {
            PlayerStats.readOnly.onProductChanged -= OnProductChanged;
        }

        private void OnProductChanged(ProductType type, ulong count)
        {
            // Changes to other product types are ignored.
            if (type == ProductType.WheelOfFortune)
            {
                OnValueChanged();
            }
        }
    }
}
