/*
 * Displays one time-limited inventory good with a countdown, and hides the view when the countdown
 * ends for goods that carry a finish time. Rarity and the static image URL come from the good's
 * type and id. The player's gender picks gendered art, with Male used when no profile is loaded.
 */
using System;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.Timer;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Inventory
{
    public class ExpiredGoodView : BaseGoodView<ExpiredGoodReadOnly>
    {

        #region Serialization
        [SerializeField]
        private Timer _timerComponent;
        #endregion

        /// <summary>
        /// Runs after the base setup, once item is available; the timer's end comes from finishTime
        /// and its text is formatted as time left.
        /// </summary>
        protected override void Setup()
        {
            base.Setup();
            
            _timerComponent.onTimerEnded += OnTimerEnded;
            _timerComponent.onTimeConvert = (TimeSpan span) =>
            {
                return span.FormatTimeLeft();
            };

            _timerComponent.endTime = item.finishTime.ConvertToDateTime();
        }

        /// <summary>
        /// The rarity lookup takes an Artifact, so the good is wrapped in one first.
        /// </summary>
        public override uint GetRarityId()
        {
            var creatorArtifact = new Artifact(item);
            var rarityId = FrameRarityData.instance.GetRarityOfGood(creatorArtifact);
            return rarityId;
        }

        /// <summary>
        /// Returns an empty string for a null good, a missing inventory config, or a type other
        /// than Icons, Frames or Hats. Icons are not gendered and use the large size.
        /// </summary>
        private string StaticImageUrlForExpiredGood(ExpiredGoodReadOnly good)
        {
            InventoryConfig inventoryConfig = GameConfig.instance.inventory;
            if (good == null || inventoryConfig == null)
                return string.Empty;

            Gender gender = (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null) ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender : Gender.Male;
            switch (good.type)
            {
                case Artifact.Type.Icons:
                    return inventoryConfig.GetIconUrl(good.id, IconSize.Large);
                case Artifact.Type.Frames:
                    return inventoryConfig.GetFrameStaticUrl(good.id, gender);
                case Artifact.Type.Hats:
                    return inventoryConfig.GetHatStaticUrl(good.id, gender);
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the URL from the view's own item type and id through the inventory config, using
        /// the profile gender or Male.
        /// </summary>
        protected override string GetStaticUrl(ExpiredGoodReadOnly item)
        {
            var gender = (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null) ? ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender : Gender.Male;
            return GameConfig.instance.inventory.GetGoodStaticUrl(this.item.type, this.item.id, gender);
        }

        /// <summary>
        /// Goods with finishTime 0 stay visible when the timer fires.
        /// </summary>
        private void OnTimerEnded()
        {
            if (item.finishTime > 0)
                gameObject.SetActive(false);
        }
    }
}
