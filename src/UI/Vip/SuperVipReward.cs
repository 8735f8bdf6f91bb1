/*
 * Builds the reward description from a localized template, substituting the league range, the
 * amount and an icon token taken from the first product of the rewards variant.
 */
using Kiss.Config;
using Kiss.Utils;
using UnityEngine;

namespace Kiss.UI.Vip
{
    public class SuperVipReward : MonoBehaviour
    {
        [SerializeField] private TextWithImages _descText;

        public void Initialize(RewardsVariant rewardsVariant)
        {
            // The second argument is the English text used when no localization is found.
            var rewardDescFormat = LocalizationData.instance.GetString("unity_super_vip_min_max_league", "Come in every day and get {amount} {product} from {min_league} to {max_league} league");
            // Only the first product is described; the variant must contain at least one product.
            var productIcon = GetProductIcon(rewardsVariant.rewards.products[0].id);
            var text = rewardDescFormat
                .Replace("{min_league}", "<size=20><b>"+rewardsVariant.minLeague.ToString()+"</b></size> ")
                .Replace("{max_league}", "<size=20><b>"+rewardsVariant.maxLeague.ToString()+"</b></size> ")
                .Replace("{amount}", "<size=24>" + rewardsVariant.rewards.products[0].count.ToString() + "</size>")
                .Replace("{product}", productIcon);

            _descText.textWithImages = text;
        }

        /// <summary>
        /// Returns ":coins:" or ":heart:", and null for any other product type, which makes Replace
        /// remove the {product} placeholder. LeaguePoints also shifts the image offset.
        /// </summary>
        string GetProductIcon(ProductType productType)
        {
            string res =  null;
            switch (productType)
            {
                case ProductType.Coins:
                    res = ":coins:"; 
                    break;
                case ProductType.LeaguePoints:
                    _descText.ImagesOffset = new Vector2(0, -3);
                    res = ":heart:";
                    break;
            }
            return res;
        }
    }
}
