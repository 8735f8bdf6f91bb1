/*
 * Read-only bundle of the four values a loot box press hands over: place id, prize range, pressed
 * button and player profile, in the same order as RatingPlayerSlot's loot box callback passes
 * them.
 */
using UnityEngine.UI;
using Kiss.Player;
using Kiss.Leagues.Lootbox;

namespace Kiss.UI.Leagues
{
    /// <summary>
    /// Данные передаваемые в popup LootBox при клики на нем
    /// </summary>
    public class LootDataForPopup
    {
        public LootDataForPopup(int levelPlaceId, RangePrizes lootPrizes, Button button, ShortProfile profile)
        {
            LootPrizes = lootPrizes;
            Button = button;
            Profile = profile;
            LevelPlaceId = levelPlaceId;
        }
        public int LevelPlaceId
        {
            get; private set;
        }
        public RangePrizes LootPrizes
        {
            get; private set;
        }
        public Button Button
        {
            get; private set;
        }
        public ShortProfile Profile
        {
            get; private set;
        }
    }
}
