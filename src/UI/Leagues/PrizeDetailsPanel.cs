/*
 * Shows a pop-up listing the rewards of a contest or of a product prize set, anchored under a
 * given transform. Both Show overloads follow one sequence. InitialSetup activates and reparents
 * the panel, GetPrizeIconsForReuse hides the container's existing PrizeIcons and collects them
 * into _iconsPool, and the Initialize helpers then call CreateIconAction once per reward, which
 * takes a pooled icon or instantiates the prefab. Hide plays the closing animation and deactivates
 * the object one second later through a coroutine, which the next Show cancels.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Leagues
{
    [RequireComponent(typeof(Animator))]
    public class PrizeDetailsPanel : ValidateMonoBehaviour
    {
        [SerializeField]
        private PrizeIcon _iconPrefab = null;
        [SerializeField]
        private Transform _iconsContainer = null;

        /// <summary>
        /// Cached in Awake; RequireComponent guarantees the Animator exists.
        /// </summary>
        private Animator _animator;

        /// <summary>
        /// Rebuilt on each Show from the container's children; icons still left in it after all
        /// rewards are placed remain hidden.
        /// </summary>
        private List<PrizeIcon> _iconsPool = new List<PrizeIcon>();

        public void Show(ContestPrizes prizes, Transform anchor)
        {
            InitialSetup(anchor);

            GetPrizeIconsForReuse();

            InitializeUniqueGifts(prizes);
            InitializeCollectionGifts(prizes);
            InitializeHats(prizes);
            InitializeIcons(prizes);
            InitializeFrame(prizes);
        }

        private void InitialSetup(Transform anchor)
        {
            gameObject.SetActive(true);
            // Passing false keeps the panel's local layout values, so it sits at the same offset
            // under whichever anchor is given.
            transform.SetParent(anchor, false);
            _animator.SetBool("visible", true);

            // Stops a DelayedDisable left over from a recent Hide, which would otherwise switch
            // the panel off one second after it was reopened.
            StopAllCoroutines();
        }

        public void Show(Prizes prizes, Transform anchor)
        {
            InitialSetup(anchor);

            GetPrizeIconsForReuse();

            InitializeGoodsIcons(prizes);
            InitializeGoods(prizes);
        }

        /// <summary>
        /// Takes the first pooled icon or instantiates a new one in the container, then fills it
        /// through PrizeIcon's time-based Initialize, passing the caption as both the localization
        /// key and its fallback text. Rarity is passed as 0, which hides the rarity background, so
        /// callers set the rarity afterwards.
        /// </summary>
        private PrizeIcon CreateIconAction(string caption, string url, long finishTime = 0, int level = 0)
        {
            PrizeIcon iconInstance = null;
            if (this._iconsPool.Count > 0)
            {
                iconInstance = this._iconsPool[0];
                this._iconsPool.RemoveAt(0);
                iconInstance.gameObject.SetActive(true);
            }
            else
            {
                iconInstance = Instantiate(this._iconPrefab.gameObject, this._iconsContainer).GetComponent<PrizeIcon>();
            }

            iconInstance.Initialize(LocalizationData.instance.GetString(caption, caption), url, finishTime, level);
            return iconInstance;
        }

        private void GetPrizeIconsForReuse()
        {
            // A fresh list is built each time, and every PrizeIcon child is hidden until a reward
            // claims it.
            this._iconsPool = new List<PrizeIcon>();
            foreach (Transform suitableIcon in this._iconsContainer)
            {
                PrizeIcon icon = suitableIcon.GetComponent<PrizeIcon>();
                if (icon != null)
                {
                    this._iconsPool.Add(icon);
                    icon.gameObject.SetActive(false);
                }
            }
        }

        public void Hide()
        {
            _animator.SetBool("visible", false);
            // The object is switched off one second after the visible flag is cleared, which gives
            // the closing animation that long to play.
            StartCoroutine(DelayedDisable());
        }

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private IEnumerator DelayedDisable()
        {
            yield return new WaitForSeconds(1f);

            gameObject.SetActive(false);
        }

        private void InitializeGoods(Prizes prizes)
        {
            if (prizes.products == null)
            {
                return;
            }

            foreach (var product in prizes.products)
            {
                // Premium products show no count text, and other products show their count, such
                // as 50; images are always requested for the male variant.
                string caption = product.productId == ProductType.Premium ? string.Empty : product.count.ToString();
                PrizeIcon icon = CreateIconAction(caption, SingletonMonoBehaviour<GameConfig>.instance.GetProductImageUrl(product.productId, Gender.Male), 0, 0);
            }
        }

        private void InitializeUniqueGifts(ContestPrizes prizes)
        {
            // Nothing is shown when there are no new gifts or the gift config is not loaded.
            if (prizes.newGifts == null || SingletonMonoBehaviour<GameConfig>.instance.gifts == null)
            {
                return;
            }

            foreach (var gift in prizes.newGifts)
            {
                PrizeIcon icon = CreateIconAction(
                    LocalizationData.instance.GetString("gift", "Gift"),
                    SingletonMonoBehaviour<GameConfig>.instance.gifts.GetGiftImageUrl(gift.ToString()),
                    0, 0);
            }
        }

        private void InitializeCollectionGifts(ContestPrizes prizes)
        {
            if (prizes.collectionGifts == null)
            {
                return;
            }

            foreach (var gift in prizes.collectionGifts)
            {
                PrizeIcon icon = CreateIconAction(
                    LocalizationData.instance.GetString("gift", "Gift"),
                    SingletonMonoBehaviour<GameConfig>.instance.gifts.GetGiftImageUrl(gift.giftId.ToString()),
                    0, 0);
            }
        }

        private void InitializeGoodsIcons(Prizes prizes)
        {
            InventoryConfig inventoryConfig = SingletonMonoBehaviour<GameConfig>.instance.inventory;

            if (prizes.goods == null || inventoryConfig == null)
            {
                return;
            }

            // Gender selects the hat and frame image variant, and it falls back to Male when no
            // profile is loaded.
            Gender gender = (PlayerStats.readOnly.profile != null) ? PlayerStats.readOnly.profile.gender : Gender.Male;

            foreach (var good in prizes.goods)
            {
                // Each good is matched by its type against the inventory's icon, hat and frame
                // groups; goods of any other type produce no icon.
                if (good.type == inventoryConfig.iconsGroup.type)
                {
                    PrizeIcon icon = CreateIconAction(
                        "icon",
                        inventoryConfig.GetIconUrl(good.id, IconSize.Large),
                        good.finishTime,
                        0);

                    // Must follow CreateIconAction, because its Initialize call resets the rarity
                    // background to hidden.
                    icon.InitializeRarity(FrameRarityData.instance.GetIconRarity(good.id));
                }
                else if (good.type == inventoryConfig.hatsGroup.type)
                {
                    PrizeIcon icon = CreateIconAction(
                        "hat",
                        inventoryConfig.GetHatStaticUrl(good.id, gender),
                        good.finishTime,
                        0);

                    icon.InitializeRarity(FrameRarityData.instance.GetHatRarity(good.id));
                }
                else if (good.type == inventoryConfig.framesGroup.type)
                {
                    PrizeIcon icon = CreateIconAction(
                        "frame",
                        inventoryConfig.GetFrameStaticUrl(good.id, gender),
                        good.finishTime,
                        0);

                    icon.InitializeRarity(FrameRarityData.instance.GetFrameRarity(good.id));
                }
            }
        }

        private void InitializeHats(ContestPrizes prizes)
        {
            if (prizes.hats == null || SingletonMonoBehaviour<GameConfig>.instance.inventory == null)
            {
                return;
            }

            Gender gender = (PlayerStats.readOnly.profile != null) ? PlayerStats.readOnly.profile.gender : Gender.Male;

            foreach (var hat in prizes.hats)
            {
                // The hat's duration is turned into a remaining time and then an absolute Unix
                // timestamp, from which PrizeIcon subtracts the current time again to show the
                // time left.
                PrizeIcon icon = CreateIconAction(
                    "hat",
                    SingletonMonoBehaviour<GameConfig>.instance.inventory.GetHatStaticUrl(hat.id.ToString(), gender),
                    (long)(hat.duration).ConvertToRemaringTime().ConvertToUnixTimestamp());

                icon.InitializeRarity(FrameRarityData.instance.GetHatRarity(hat.id));
            }
        }

        private void InitializeIcons(ContestPrizes prizes)
        {
            if (prizes.icons == null || SingletonMonoBehaviour<GameConfig>.instance.inventory == null)
            {
                return;
            }

            foreach (var icon in prizes.icons)
            {
                PrizeIcon iconInstance = CreateIconAction(
                        "icon",
                        SingletonMonoBehaviour<GameConfig>.instance.inventory.GetIconUrl(icon.id.ToString(), IconSize.Large),
                        (long)(icon.duration).ConvertToRemaringTime().ConvertToUnixTimestamp());

                iconInstance.InitializeRarity(FrameRarityData.instance.GetIconRarity(icon.id.ToString()));
            }
        }

        private void InitializeFrame(ContestPrizes prizes)
        {
            // A contest grants at most one frame here, and its level is passed on so the icon
            // shows a level caption when that level is above zero.
            if (prizes.frame == null || SingletonMonoBehaviour<GameConfig>.instance.inventory == null)
            {
                return;
            }

            Gender gender = (PlayerStats.readOnly.profile != null) ? PlayerStats.readOnly.profile.gender : Gender.Male;

            PrizeIcon icon = CreateIconAction(
                "frame",
                SingletonMonoBehaviour<GameConfig>.instance.inventory.GetFrameStaticUrl(prizes.frame.id.ToString(), gender),
                (long)(prizes.frame.duration).ConvertToRemaringTime().ConvertToUnixTimestamp(),
                prizes.frame.level);

            icon.InitializeRarity(FrameRarityData.instance.GetFrameRarity(prizes.frame.id.ToString()));
        }
    }
}
