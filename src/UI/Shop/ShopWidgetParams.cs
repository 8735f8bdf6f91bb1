/*
 * Empty base type that shop category widgets require for their parameters.
 */
namespace Kiss.UI.Shop
{
    public abstract class ShopWidgetParams
    {
        
    }
}
