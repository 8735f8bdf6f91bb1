/*
 * Builds one horizontal page that lists the collections of a single group and wires each entry's
 * buttons. Initialize stores the callbacks and builds the entry list through UpdateData.
 * InitializeProfile then adds the profile, multipliers and callbacks to each entry and passes the
 * list to the vertical scroller. Awake has to cache the RectTransform before either method runs,
 * because both reset its vertical offsets.
 */
using System;
using Kiss.Config;
using Kiss.Player;
using UnityEngine;
using System.Linq;
using Collection = Kiss.Config.Collection;

namespace Kiss.UI.Shop
{
    [RequireComponent(typeof(HorizontalPager))]
    public class CollectionListScroll : BaseListScroll<CollectionItemData>
    {
        private CollectionGroup _collectionGroup;
        private RectTransform groupRect;
        private Action<CollectionItemView> _onCollectionBuyPressed;
        private Action<CollectionItemView> _onCollectionBuyOnePressed;
        private Action<CollectionItemView> _onCollectionPreviewPressed;
        private Action<CollectionItemView> _onCollectionActionPreviewPressed;

        /// <summary>
        /// Callbacks must be stored before any data is built, because InitializeProfile copies them
        /// into each entry.
        /// </summary>
        public void Initialize(CollectionGroup collectionGroup, AnimatedTabButton tabButton, Action<CollectionItemView> onCollectionBuyPressed, System.Action<CollectionItemView> onCollectionBuyOnePressed, System.Action<CollectionItemView> onCollectionPreviewPressed, System.Action<CollectionItemView> onCollectionActionPreviewPressed)
        {
            _onCollectionBuyPressed = onCollectionBuyPressed;
            _onCollectionBuyOnePressed = onCollectionBuyOnePressed;
            _onCollectionPreviewPressed = onCollectionPreviewPressed;
            _onCollectionActionPreviewPressed = onCollectionActionPreviewPressed;
            this.tabButton = tabButton;
            UpdateData(collectionGroup);
            // Setting the top and bottom offsets to 0 stretches the page to the full height of its
            // parent and keeps the horizontal offsets unchanged.
            groupRect.offsetMax = new Vector2(groupRect.offsetMax.x, 0);
            groupRect.offsetMin = new Vector2(groupRect.offsetMin.x, 0);
        }

        public void UpdateData(CollectionGroup collectionGroup)
        {
            _collectionGroup = collectionGroup;
            tabButton.caption = collectionGroup.name;

            // Rebuilds the list from nothing, so the profile fields set by an earlier
            // InitializeProfile are lost and InitializeProfile has to run again.
            data.Clear();
            foreach (Collection item in collectionGroup.collections)
            {
                // Only disabled collections that reward a frame are skipped. Disabled collections
                // with other reward types are still listed.
                if (!item.enable && item.reward.type == Kiss.Artifacts.Artifact.Type.Frames)
                {
                    continue;
                }
                data.Add(new CollectionItemData() { collection = item, collectionGroup = _collectionGroup });
            }
        }

        public void InitializeProfile(ProfileReadOnly profile, float costMultiplier, float pointsMultiplier)
        {
            // Fills only entries that already exist, so UpdateData must run first.
            foreach (CollectionItemData item in data)
            {
                CollectionReadOnly playerCollection = null;
                // The first profile collection with a matching id is used. It stays null when the
                // player has none.
                foreach (CollectionReadOnly collection in profile.collections)
                {
                    if (collection.id == item.collection.collectionId)
                    {
                        playerCollection = collection;
                        break;
                    }
                }

                item.profile = profile;
                item.profileCollection = playerCollection;
                item.costMultiplier = costMultiplier;
                item.pointsMultiplier = pointsMultiplier;
                // The buy callback goes through OnCollectionBuyPressed so that the list can scroll
                // first. The other callbacks are passed on directly.
                item.onBuyPressed = OnCollectionBuyPressed;
                item.onBuyOnePressed = _onCollectionBuyOnePressed;
                item.onPreviewPressed = _onCollectionPreviewPressed;
                item.onCollectionActionPreviewPressed = _onCollectionActionPreviewPressed;
            }

            // Each entry is cast to IScrollElementData because the scroller takes that type.
            verticalScroller.SetData(data.Select((x) => (IScrollElementData)x).ToList());
            groupRect.offsetMax = new Vector2(groupRect.offsetMax.x, 0);
            groupRect.offsetMin = new Vector2(groupRect.offsetMin.x, 0);
        }

        private void Awake()
        {
            groupRect = GetComponent<RectTransform>();
        }
        
        private void OnCollectionBuyPressed(CollectionItemView item)
        {
            // Brings the pressed entry fully into view before the outer callback runs.
            verticalScroller.ScrollToVisibleWidget(item.data);
            if (_onCollectionBuyPressed != null)
            {
                _onCollectionBuyPressed(item);
            }
        }
    }
}
