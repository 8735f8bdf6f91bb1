/*
 * Connects the collection shop tab to the game config and the player. The group list for the
 * profile's gender becomes one CollectionListScroll per group. Presses from item views move up
 * through the list scroll to this widget's events.
 */
using Kiss.Player;
using UnityEngine;
using Kiss.Config;
using System;
using System.Collections.Generic;
using Mellemex.Utils;
using GameConfigExt = Mellemex.Utils.SingletonMonoBehaviour<Kiss.Config.GameConfig>;


namespace Kiss.UI.Shop
{
    /// <summary>
    /// Holds the cost and points multipliers that each item view uses to scale its captions.
    /// </summary>
    public class CollectionsWidgetParams : ShopWidgetParams
    {
        public float costMultiplier;
        public float pointsMultiplier;
    }

    public class CollectionsWidget : ShopCategoryBaseWidget<CollectionListScroll, CollectionsWidgetParams, CollectionGroup>
    {
        public event Action<CollectionItemView> onCollectionBuyPressed;
        public event Action<CollectionItemView> onCollectionBuyOnePressed;
        public event Action<CollectionItemView> onCollectionPreviewPressed;
        public event Action<CollectionItemView> onPreviewActionItem;

        public override void Initialize(ProfileReadOnly profile, CollectionsWidgetParams parameters)
        {
            // gender is assigned before base.Initialize and before SetCollectionsGroups, because
            // GetGroupsDataFromGameConfig filters by it.
            gender = profile.gender;
            base.Initialize(profile, parameters);
            // Groups are rebuilt on the first call and also when this gender has no cached scrolls
            // yet. Otherwise the existing scrolls are reused.
            if (!_initialized || !_collectionsScrollsByGender.ContainsKey(profile.gender))
            {
                SetCollectionsGroups(profile.gender);
            }

            // Keeps the tab strip at the same horizontal position as the page scroll.
            if (_tabsScroll.horizontalNormalizedPosition != scrollRect.horizontalNormalizedPosition)
            {
                _tabsScroll.horizontalNormalizedPosition = scrollRect.horizontalNormalizedPosition;
            }
        }

        protected override void InitializeCategoryScrollList(CollectionListScroll scroll, ProfileReadOnly profile, CollectionsWidgetParams parameters)
        {
            scroll.InitializeProfile(profile, parameters.costMultiplier, parameters.pointsMultiplier);
        }

        protected override List<CollectionGroup> GetGroupsDataFromGameConfig()
        {
            var genderGroup = GameConfigExt.instance.collections.groups.Find(x => x.gender == gender);
            // Returns null when the config has no group set for this gender.
            if (genderGroup == null)
            {
                return null;
            }
            return genderGroup.groups;
        }

        protected override void InitGroupScroll(CollectionListScroll groupScroll, CollectionGroup groupData, AnimatedTabButton groupTab)
        {
            // Each handler below raises the matching public event and does nothing when the event
            // has no subscribers.
            groupScroll.Initialize(groupData, groupTab, OnCollectionBuyPressed, OnCollectionBuyOnePressed, OnCollectionPreviewPressed, OnPreviewActionItemPressed);
        }

        protected void OnCollectionBuyPressed(CollectionItemView itemView)
        {
            if (onCollectionBuyPressed != null)
            {
                onCollectionBuyPressed(itemView);
            }
        }

        protected void OnCollectionBuyOnePressed(CollectionItemView itemView)
        {
            if (onCollectionBuyOnePressed != null)
            {
                onCollectionBuyOnePressed(itemView);
            }
        }

        protected void OnCollectionPreviewPressed(CollectionItemView itemView)
        {
            if (onCollectionPreviewPressed != null)
            {
                onCollectionPreviewPressed(itemView);
            }
        }

        protected void OnPreviewActionItemPressed(CollectionItemView itemView)
        {
            if (onPreviewActionItem != null)
            {
                onPreviewActionItem(itemView);
            }
        }
    }
}
