/*
 * Fills a popup listing league rewards: super prize icons for goods and effects, product counts
 * and a star cost. Show fills all three sections, stores an optional callback and opens the popup
 * at the rect; Hide runs that callback after the base hide. Each section deactivates its
 * container's children and reuses them in order as a pool. When the pool runs out it clones the
 * container's first child, so that child must exist as a template, and leftover children stay
 * hidden.
 */
using UnityEngine;
using Kiss.Artifacts;
using Kiss.UI.Common;
using Kiss.Basic;
using Kiss.Config;
using UnityEngine.UI;
using System.Collections.Generic;
using Kiss.Utils;
using System;
using Mellemex.Utils;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Kiss.Effects;

namespace Kiss.UI.Leagues
{
    public class LeagueStarsRewardsInfoPopup : PopupWithArrow
    {

        [SerializeField]
        GameObject _superPrize;

        [SerializeField]
        GameObject _products;

        [SerializeField]
        GameObject _stars;
        /// <summary>
        /// Replaced on every Show; when null, Hide only hides.
        /// </summary>
        System.Action _onHide;

        public void Show(Prizes prizes, Rect rect, System.Action onHide = null)
        {
            InitializeSuperprize(prizes);
            // Passing false drops coin products from the list.
            InitializeProducts(prizes.products, false);
            InitializeStars(prizes.stars);
            _onHide = onHide;
            Show(rect);
        }

        public override void Hide()
        {
            base.Hide();
            if (_onHide != null)
            {
                _onHide();
            }
        }

        /// <summary>
        /// Takes the next pooled prize or clones the first child, then fills the children named
        /// Name, Time, Level and RarityBg, skipping any that are missing. Name falls back to the
        /// first Text anywhere under the prize.
        /// </summary>
        void CreateSuperPrizeIcon(List<GameObject> pool, string url, string actionUrl, string name, long duration, int level, int countUsages, Action onClick = null, uint rarity = 0)
        {
            GameObject prize = null;
            if (pool.Count > 0)
            {
                prize = pool[0];
                pool.RemoveAt(0);
            }
            else
            {
                prize = GameObject.Instantiate<GameObject>(_superPrize.transform.GetChild(0).gameObject, _superPrize.transform);
            }
            prize.SetActive(true);

            // Includes inactive images; the first is the main icon and the second the action
            // overlay, so the template needs at least two.
            var icons = prize.GetComponentsInChildren<RemoteRawImage>(true);
            var mainIcon = icons[0];
            var actionIcon = icons[1];
            if (mainIcon != null && GameConfig.instance.inventory != null)
            {
                Button mainButton = mainIcon.GetComponent<Button>();
                if (mainButton == null)
                {
                    mainButton = mainIcon.gameObject.AddComponent<Button>();
                }
                // A pooled prize keeps the button from its earlier use, so listeners are cleared
                // before the optional onClick is added.
                mainButton.onClick.RemoveAllListeners();
                if (onClick != null)
                    mainButton.onClick.AddListener(onClick.Invoke);

                mainIcon.Load(url);
            }
            if (actionIcon == null || String.IsNullOrEmpty(actionUrl))
            {
                actionIcon.gameObject.SetActive(false);
            }
            else
            {
                actionIcon.gameObject.SetActive(true);
                actionIcon.Load(actionUrl);
            }

            Text nameField = null;
            var nameTransform = prize.transform.Find("Name");
            if (nameTransform != null)
            {
                nameField = nameTransform.GetComponent<Text>();
            }
            if (nameField == null)
            {
                nameField = prize.GetComponentInChildren<Text>();
            }

            if (nameField != null)
            {
                nameField.text = name;
            }

            TextWithImages time = null;
            var timeTransform = prize.transform.Find("Time");
            if (timeTransform != null)
            {
                time = timeTransform.GetComponent<TextWithImages>();
            }

            // A usage count wins over duration: countUsages 3 shows ":flash: 3" even with a
            // duration set. Otherwise a positive duration in seconds shows as time left, and with
            // neither the field is hidden.
            if (time != null)
            {
                if (countUsages > 0)
                {
                    time.gameObject.SetActive(true);
                    time.textWithImages = ":flash: " + countUsages;
                }
                else if (duration > 0)
                {
                    time.gameObject.SetActive(true);
                    time.textWithImages = ":time: " + TimeSpan.FromSeconds(duration).FormatTimeLeft();
                }
                else
                {
                    time.gameObject.SetActive(false);
                }
            }

            Text levelField = null;
            var levelTransform = prize.transform.Find("Level");
            if (levelTransform != null)
            {
                levelField = levelTransform.GetComponent<Text>();
            }

            if (levelField != null)
            {
                // Level 0 or below hides the level line.
                if (level > 0)
                {
                    levelField.gameObject.SetActive(true);
                    levelField.text = LocalizationData.instance.GetString("unity_reward_level", "level {value}").Replace("{value}", level.ToString());    
                }
                else
                {
                    levelField.gameObject.SetActive(false);
                }
            }

            ImageEx bg = null;
            var transform = prize.transform.Find("RarityBg");
            if (transform != null)
            {
                bg = transform.GetComponent<ImageEx>();
            }

            if (bg != null)
            {
                // An unknown rarity leaves the sprite from the prize's earlier use.
                var rarityInfo = FrameRarityData.instance.rarityData.Find(x => x.id == rarity);
                if (rarityInfo != null)
                    bg.sprite = rarityInfo.frame;
            }
        }

        /// <summary>
        /// Deactivates every pooled icon first, then adds one icon per good and one per effect.
        /// </summary>
        void InitializeSuperprize(Prizes prizes)
        {
            List<GameObject> prizes_pool = new List<GameObject>();
            foreach (Transform tr in _superPrize.transform)
            {
                prizes_pool.Add(tr.gameObject);
                tr.gameObject.SetActive(false);
            }

            List<ExpiredGood> allGoods = new List<ExpiredGood>();
            // Contest prizes supply their goods directly; other prizes have their goods copied
            // into ExpiredGood entries.
            if (prizes is ContestPrizes)
            {
                allGoods = (prizes as ContestPrizes).GetAllGoods();
            }
            else
            {
                prizes.goods.ForEach(x => 
                {
                    allGoods.Add(new ExpiredGood()
                    {
                        id = x.id,
                        type = x.type,
                        finishTime = x.finishTime + 10,
                    });
                });
            }

            foreach (var good in allGoods)
            {
                // Falls back to Male without a local profile, because the good image URL depends
                // on gender.
                var userGender = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.gender : Gender.Male;
                string url = GameConfig.instance.inventory.GetGoodStaticUrl(good.type, good.id, userGender);
                // Type value 0 uses the "frame" name key, hats use "hat" and all others use
                // "icon", with "Super prize" as the fallback text.
                string type_name = (int)good.type == 0 ? "frame"
                    : (good.type == Artifact.Type.Hats ? "hat" : "icon");
                string name = LocalizationData.instance.GetString(type_name, "Super prize");
                string actionUrl = string.Empty;
                // An action overlay URL is looked up only when action items are enabled and this
                // good counts as one.
                if (GameConfig.instance.actionItemsEnabled
                    && GameConfig.instance.actionItemsConfig.IsActionItem((Kiss.Artifacts.Artifact) good))
                {
                    actionUrl = GameConfig.instance.actionItemsConfig.GetActionImagesUrl(good);
                }
                // Duration is the seconds from now to the good's finish time, so an already
                // finished good gives zero or less and shows no time line.
                CreateSuperPrizeIcon(prizes_pool, url, actionUrl, name, (long)(DateUtils.ConvertToDateTime(good.finishTime) - DateTime.UtcNow).TotalSeconds, (int)good.level, 0, null,Kiss.UI.Common.FrameRarityData.instance.GetRarityOfGood(good));
            }

            if (prizes.effects != null)
            {
                foreach (EffectItem effect in prizes.effects.allEffects)
                {
                    string url = GameConfig.instance.effects.GetEffectImgUrl(effect);
                    string name = LocalizationData.instance.GetString("unity_inventory_effects_header", "Effect");
                    // Each iteration's closure captures its own effect, so each icon previews its
                    // own effect.
                    Action onClick = () =>
                    {
                        PreviewEffectDialog.ShowParameters showParameters = new PreviewEffectDialog.ShowParameters()
                        {
                            effectItem = effect.readOnly,
                            equippedEffect = null,
                            inventoryEffectItem = null,
                        };
                        UIManager.instance.ShowDialog<PreviewEffectDialog>(showParameters);
                    };
                    // Effects get no action overlay or level; a usage count, if any, is shown
                    // instead of the duration.
                    CreateSuperPrizeIcon(prizes_pool, url, string.Empty, name, effect.duration, 0, effect.countUsages, onClick,GameConfig.instance.effects.GetEffectRarity(effect));
                }
            }
        }

        /// <summary>
        /// A null list leaves every pooled product hidden; coins are skipped only when showCoins is
        /// false.
        /// </summary>
        void InitializeProducts(List<RewardProduct> products, bool showCoins)
        {
            List<GameObject> products_pool = new List<GameObject>();
            foreach (Transform tr in _products.transform)
            {
                products_pool.Add(tr.gameObject);
                tr.gameObject.SetActive(false);
            }
            
            if (products != null)
            {
                foreach (RewardProduct p in products)
                {
                    if (p.productId == ProductType.Coins && !showCoins)
                        continue;

                    GameObject product = null;
                    if (products_pool.Count > 0)
                    {
                        product = products_pool[0];
                        products_pool.RemoveAt(0);
                    }
                    else
                    {
                        product = GameObject.Instantiate<GameObject>(_products.transform.GetChild(0).gameObject, _products.transform);
                    }
                    product.SetActive(true);

                    var productImg = product.GetComponentInChildren<RemoteRawImage>();
                    if (productImg != null)
                    {
                        productImg.Load(GameConfig.instance.GetProductImageUrl(p.productId), 0.3f);
                    }

                    // The count goes into the first Text found under the product.
                    var productCountText = product.GetComponentInChildren<Text>();
                    if (productCountText != null)
                    {
                        productCountText.text = p.count.ToString();
                    }
                }
            }
        }

        void InitializeStars(RewardStars stars)
        {
            // The stars block shows only for a nonzero cost, which is written into its first Text.
            if (stars == null || stars.cost == 0)
            {
                _stars.SetActive(false);
                return;
            }

            _stars.SetActive(true);
            var count = _stars.GetComponentInChildren<Text>();
            if (count != null)
            {
                count.text = stars.cost.ToString();
            }
        }
    }
}
