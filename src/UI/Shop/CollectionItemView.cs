/*
 * Shows one collection offer in a scroll list for a player profile: name, progress, gift image,
 * points, cost, a preview avatar and a rarity background. SetupData stores the item data, binds
 * the profile's collection events to UpdateMainData, fills the captions, then loads the image and
 * rarity sprite. Each refresh recomputes progress from the profile and then dims and disables the
 * item when a required collection is missing or the collection is at its max level. The button
 * handlers only pass this widget to callbacks held in the data. Event subscriptions are dropped
 * when the profile is replaced or the widget is destroyed.
 */
using UnityEngine;
using Kiss.Config;
using UnityEngine.UI;
using Kiss.Player;
using Mellemex.Utils;
using Kiss.Utils;
using System;
using System.Linq;
using Kiss.Artifacts;
using Kiss.UI.Common;
using GameConfigExt = Mellemex.Utils.SingletonMonoBehaviour<Kiss.Config.GameConfig>;
using CollectionGift = Kiss.Config.CollectionGift;
using Collection = Kiss.Config.Collection;


namespace Kiss.UI.Shop
{
    /// <summary>
    /// The CanvasGroup is fetched lazily in CheckRequiredCollections to dim and disable the whole
    /// item, so it must exist on the same object.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CollectionItemView : IScrollElementWidget
    {
        [SerializeField]
        protected Text _nameCaption;
        [SerializeField]
        protected Text _collectedHeadCaption;
        [SerializeField]
        protected Text _collectedShortCaption;
        [SerializeField]
        protected PlayerIcon _playerIcon;
        [SerializeField]
        protected RemoteRawImage _image;
        [SerializeField]
        protected Text _pointsCaption;
        [SerializeField]
        protected Text _costCaption;
        [SerializeField]
        protected Button _buyButton;
        [SerializeField]
        protected ImageEx _rarityBg;

        /// <summary>
        /// Assigned in SetupData; nearly every member reads it, so none of them can run before
        /// SetupData.
        /// </summary>
        protected CollectionItemData _data;
        protected CanvasGroup _canvasGroup;
        protected ProfileReadOnly _profile;
        /// <summary>
        /// The player's entry for this collection, looked up by id on each refresh. It is null when
        /// the player has none, and it keeps its previous value when the profile has no collections
        /// list.
        /// </summary>
        protected CollectionReadOnly _playerCollection;
        protected Button _collectionImageButton;

        protected uint _playerCollectionGiftId = 0;
        protected int _playerCollectionGiftCount = 0;

        public Button buyButton { get { return _buyButton; } }
        public RemoteRawImage image { get { return _image; } }
        public RectTransform playerRect { get { return _playerIcon.transform as RectTransform; } }
        public CollectionItemData data { get { return _data; } }
        public Collection collection { get { return _data.collection; } }
        public CollectionGroup collectionGroup { get { return _data.collectionGroup; } }
        public ProfileReadOnly playerProfile { get { return _data.profile; } }
        public CollectionReadOnly profileCollection { get { return _playerCollection; } }

        /// <summary>
        /// SetProfile runs before UpdateMainData because the refresh reads _profile. _data is
        /// assigned first because SetProfile's icon update reads it.
        /// </summary>
        public override void SetupData(IScrollElementData data)
        {
            _data = data as CollectionItemData;
            SetProfile(_data.profile);
            UpdateMainData();
            // GetGift(profile) picks the gift currently offered to this profile; the same call
            // supplies points and cost in UpdateMainData.
            UpdateGiftImage(_data.collection.GetGift(_data.profile));
            InitializeRarity(_data.collection.reward.rarity);
        }

        /// <summary>
        /// Each handler forwards this widget to its callback, and a null callback makes the press
        /// do nothing. OnGiftAllPressed maps to onBuyPressed, and OnGiftOnePressed maps to
        /// onBuyOnePressed.
        /// </summary>
        public void OnPreviewPressed()
        {
            if (_data.onPreviewPressed != null)
            {
                _data.onPreviewPressed(this);
            }
        }

        public void OnGiftAllPressed()
        {
            if (_data.onBuyPressed != null)
            {
                _data.onBuyPressed(this);
            }
        }

        public void OnGiftOnePressed()
        {
            if (_data.onBuyOnePressed != null)
            {
                _data.onBuyOnePressed(this);
            }
        }

        public void OnCollectionActionPreviewPressed()
        {
            if (_data.onCollectionActionPreviewPressed != null)
            {
                _data.onCollectionActionPreviewPressed(this);
            }
        }

        /// <summary>
        /// Removing the handlers from the old profile first keeps a reused widget from refreshing
        /// for a previous profile. Passing the same profile again leaves exactly one subscription.
        /// </summary>
        protected void SetProfile(ProfileReadOnly profile)
        {
            if (_profile != null)
            {
                _profile.onCollectionChanged -= UpdateMainData;
                _profile.onCollectionCompleted -= UpdateMainData;
            }

            _profile = profile;
            _profile.onCollectionChanged += UpdateMainData;
            _profile.onCollectionCompleted += UpdateMainData;
            UpdatePlayerIcon();
        }

        /// <summary>
        /// Unsubscribes so the profile's events stop calling into a destroyed widget.
        /// </summary>
        private void OnDestroy()
        {
            if (_profile != null)
            {
                _profile.onCollectionChanged -= UpdateMainData;
                _profile.onCollectionCompleted -= UpdateMainData;
            }
        }

        protected void UpdateGiftImage(CollectionGift gift)
        {
            _image.Load(GameConfigExt.instance.gifts.GetGiftImageUrl(gift.giftId.ToString()), 0.01f, null, null);
        }

        /// <summary>
        /// Previews the reward on the player's avatar. A Frames or Hats reward replaces the active
        /// frame or hat with a level-1 copy of the reward, and any other type keeps the player's
        /// own goods.
        /// </summary>
        protected void UpdatePlayerIcon()
        {
            ExpiredGood activeFrame = _data.profile.GetActiveFrame();
            ExpiredGood activeHat = _data.profile.GetActiveHat();

            if(collection.reward != null)
            {
                switch (collection.reward.type)
                {
                    case Artifact.Type.Frames:
                        activeFrame = new ExpiredGood(collection.reward, 1u);
                        activeFrame.level = 1;

                        break;
                    case Artifact.Type.Hats:
                        activeHat = new ExpiredGood(collection.reward, 1u);
                        activeHat.level = 1;

                        break;
                }
            }

            

            _playerIcon.Initialize(_data.profile, activeFrame, activeHat, false);
            // Stops the icon from following the profile's active-goods changes, so the previewed
            // reward is what stays shown.
            _playerIcon.UnsubscribeFromActiveGoodsChanges();
        }

        protected void UpdateMainData()
        {
            if (_profile != null && _profile.collections != null)
            {
                _playerCollection = _profile.collections.FirstOrDefault((x) => x.id == _data.collection.collectionId);
            }

            CollectionGift gift = _data.collection.GetGift(_data.profile);
            int playerCount = 0;
            int playerPointsCount = 0;
            // The total number of gifts the collection needs. For example, gifts needing 3 and 5
            // give 8.
            int maxPointsCount = _data.collection.gifts.Sum((x) => x.count);

            if (_playerCollection != null)
            {
                // The number of times this collection has been collected. It is compared with
                // maxLevel here and in CheckRequiredCollections.
                playerCount = (int)_playerCollection.count;
                if (_playerCollection.gifts != null)
                {
                    foreach (CollectionGiftReadOnly item in _playerCollection.gifts)
                    {
                        CollectionGift colGift = _data.collection.gifts.Find((CollectionGift d) => d.giftId == item.id);
                        // Each held gift counts only up to what the collection needs. Holding 7 of
                        // a gift that needs 5 and 2 of one that needs 3 gives 5 + 2 = 7 of 8.
                        playerPointsCount += Mathf.Min(item.count, colGift.count);
                    }
                }
            }
            
            _nameCaption.text = _data.collection.name;
            _collectedHeadCaption.text = LocalizationData.instance.GetString("collected_collections", "{count} collected from {max_count}").Replace("{count}", playerCount.ToString()).Replace("{max_count}", _data.collection.maxLevel.ToString());
            _collectedShortCaption.text = LocalizationData.instance.GetString("collected_collections_gifts", "{count} from {max_count}").Replace("{count}", playerPointsCount.ToString()).Replace("{max_count}", maxPointsCount.ToString());
            // Points and cost are scaled by the data's multipliers and rounded. For example, cost
            // 150 with multiplier 1.5 shows 225.
            _pointsCaption.text = Mathf.RoundToInt(gift.points * _data.pointsMultiplier).ToString();
            _costCaption.text = Mathf.RoundToInt(gift.cost * _data.costMultiplier).ToString();

            // Runs last because it may overwrite the head caption set just above.
            CheckRequiredCollections(playerCount);
        }

        /// <summary>
        /// The first required collection with no player entry, or a count of 0, blocks the item.
        /// With maxLevel 3 and count 3, the item is dimmed to 0.5 and made non-interactive but
        /// keeps its progress caption. A missing requirement also replaces the head caption with
        /// that collection's name.
        /// </summary>
        private void CheckRequiredCollections(int collectionsCount)
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }

            Collection collectionForCheck = null;
            foreach(Collection item in _data.collection.requiredCollections)
            {
                CollectionReadOnly playerCollection = _data.profile.collections.FirstOrDefault((x) => x.id == item.collectionId);
                if(playerCollection == null || playerCollection.count == 0)
                {
                    collectionForCheck = item;

                    break;
                }
            }
            if(collectionForCheck == null && collectionsCount < _data.collection.maxLevel)
            {
                _canvasGroup.alpha = 1;
                _canvasGroup.interactable = true;                
            }
            else
            {
                _canvasGroup.alpha = 0.5f;
                _canvasGroup.interactable = false;
                
                if(collectionForCheck != null)
                {
                    _collectedHeadCaption.text = LocalizationData.instance.GetString("required_collection", "Required: {name}").Replace("{name}", collectionForCheck.name);
                }
            }
        }

        /// <summary>
        /// The handler refreshes only when the event concerns this item's collection or one of its
        /// required collections, since only those change what it shows.
        /// </summary>
        private void UpdateMainData(CollectionReadOnly playerCollection, CollectionGiftReadOnly playerCollectionGift,Collection collection)
        {
            if (_data.collection == collection || _data.collection.requiredCollections.Contains(collection))
            {
                UpdateMainData();
            }
        }

        /// <summary>
        /// Uses the same filter as the three-argument overload, for events that carry only the
        /// collection.
        /// </summary>
        private void UpdateMainData(Collection collection)
        {
            if (_data.collection == collection || _data.collection.requiredCollections.Contains(collection))
            {
                UpdateMainData();
            }
        }

        private void InitializeRarity(uint rarity)
        {
            // If the rarity id is unknown or no background is assigned, the background keeps its
            // current sprite.
            FrameRarityData.RarityInfo inf = FrameRarityData.instance.rarityData.Find((x) => x.id == rarity);
            if(inf != null && _rarityBg != null)
            {
                _rarityBg.sprite = inf.frame;
            }
        }
    }
}
