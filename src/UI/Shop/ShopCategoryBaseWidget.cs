/*
 * Base for a paged horizontal shop view in which each group from game config gets its own scroll
 * list and tab button. Initialize builds the groups once per gender, or again after _groupsChanged
 * is set. It moves the current gender's lists under the scroll content and parks the others in
 * _disabledContainer, and the subclass fills each visible list. Clicking a tab scrolls the pager
 * to its page, and scrolling the pages keeps the tab strip's position in step. Lists and tabs come
 * from pools or fresh instances, and every list shares one widget pool gathered from
 * _itemsPoolParent.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kiss.UI.Shop
{
    [RequireComponent(typeof(ScrollRect))]
    [RequireComponent(typeof(HorizontalPager))]
    public abstract class ShopCategoryBaseWidget<TScrollList, TParams, TGroupData> : MonoBehaviour
        where TScrollList: MonoBehaviour, IShopScrollList
        where TParams: ShopWidgetParams
        where TGroupData : IShopGroup
    {
        /// <summary>
        /// Raised with the group's name when its tab is clicked, right after the pager is told to
        /// scroll to that page.
        /// </summary>
        public event Action<string> onClickTab;
        
        protected HorizontalPager pager
        {
            get
            {
                if (_pager == null)
                    _pager = GetComponent<HorizontalPager>();
                return _pager;
            }
        }

        protected ScrollRect scrollRect
        {
            get
            {
                // The first read both caches the ScrollRect and subscribes OnScrolled, so the sync
                // listener is added once, and only after something reads this property.
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponent<ScrollRect>();
                    _scrollRect.onValueChanged.AddListener(OnScrolled);
                }
                return _scrollRect;
            }
        }


        [Header("Scroll Elements")]
        [SerializeField] public Transform _disabledContainer;
        public TScrollList _listScrollPrefab;

        [Header("Tabs")]
        [SerializeField] public ScrollRect _tabsScroll;
        [SerializeField] public AnimatedTabButton _tabPrefab;
        [SerializeField] public AnimatorPageIndexView _tabsPanel;
        
        [SerializeField] protected Transform _itemsPoolParent;
        protected bool _groupsChanged;

        private HorizontalPager _pager;
        private ScrollRect _scrollRect;
        public Gender gender;
        protected bool _initialized;

        /// <summary>
        /// Maps a GiftGroup's group string to its page index, and is recreated on every
        /// SetCollectionsGroups call.
        /// </summary>
        private Dictionary<string , int> _groupCategoryPage = new Dictionary<string, int>();
        protected List<IScrollElementWidget> _sharedWidgets = new List<IScrollElementWidget>();
        protected List<TScrollList> _scrollsPool = new List<TScrollList>();
        protected List<AnimatedTabButton> _tabPool = new List<AnimatedTabButton>();
        /// <summary>
        /// Lists built so far, keyed by gender. The presence of a key is what Initialize treats as
        /// already built for that gender.
        /// </summary>
        protected Dictionary<Gender, List<TScrollList>> _collectionsScrollsByGender = new Dictionary<Gender, List<TScrollList>>();

        private void OnScrolled(Vector2 pos)
        {
            // Normalized positions run from 0 to 1 and are copied as they are, so the tab strip
            // and the pages reach their ends together.
            _tabsScroll.horizontalNormalizedPosition = scrollRect.horizontalNormalizedPosition;
        }
        
        public virtual void Initialize(ProfileReadOnly profile, TParams parameters)
        {
            gender = profile.gender;
            
            if (_sharedWidgets == null)
                _sharedWidgets = new List<IScrollElementWidget>();
            
            // Gathers every IScrollElementWidget under the pool parent and skips ones already
            // present, so repeated Initialize calls don't duplicate entries.
            for (int i = 0; i < _itemsPoolParent.childCount; ++i)
            {
                IScrollElementWidget widget = _itemsPoolParent.GetChild(i).GetComponent<IScrollElementWidget>();
                if (widget != null && !_sharedWidgets.Contains(widget))
                    _sharedWidgets.Add(widget);
            }
            
            bool isAlreadyAdded = _collectionsScrollsByGender.ContainsKey(gender);
            // Rebuilds on the first run, after groups change, or when this gender has no lists
            // yet. Reset runs only when the gender is already present, because
            // SetCollectionsGroups registers it with Dictionary.Add, which throws on a duplicate
            // key. Reset clears the lists for every gender, not just this one.
            if (!_initialized || _groupsChanged || !isAlreadyAdded)
            {
                if (isAlreadyAdded)
                {
                    Reset();
                }
                
                SetCollectionsGroups(gender);
                _tabsScroll.gameObject.SetActive(false);
                _tabsScroll.gameObject.SetActive(true);
            }
            
            // Only the current gender's lists are parented to the content, enabled and handed to
            // InitializeCategoryScrollList. The other lists are disabled and parked, but every
            // list receives the shared widget pool.
            foreach (var collectionsScroll in _collectionsScrollsByGender)
            {
                if (collectionsScroll.Key == gender)
                {
                    foreach (var scroll in collectionsScroll.Value)
                    {
                        scroll.verticalScroller.sharedPool = _sharedWidgets;
                        scroll.transform.SetParent(scrollRect.content);
                        scroll.Enable();

                        InitializeCategoryScrollList(scroll, profile, parameters);
                    }
                }
                else
                {
                    foreach (var scroll in collectionsScroll.Value)
                    {
                        scroll.verticalScroller.sharedPool = _sharedWidgets;
                        scroll.Disable();
                        scroll.transform.SetParent(_disabledContainer);
                    }
                }
                
            }

            // Layout and clipping are refreshed after the lists are reparented, so the pager works
            // from the current set of pages.
            pager.UpdatePagesLayout();
            pager.UpdateClipping();
            _initialized = true;
            _groupsChanged = false;
        }

        public void GoToCategory(string category)
        {
            // An unknown category leaves page at 0. _pager is read directly, so it relies on an
            // earlier access through the pager property, which Initialize makes.
            int page = 0;
            _groupCategoryPage.TryGetValue(category, out page);
            _pager.currentPage = page;
        }

        protected void SetCollectionsGroups(Gender gender)
        {
            List<TGroupData> groups = GetGroupsDataFromGameConfig();
            // With no groups the gender is not registered, so the next Initialize tries to build
            // it again.
            if (groups == null) 
                return;
            
            // The object is made active while the groups are built, and an object that was
            // inactive is switched back off afterwards.
            bool wasDisabled = gameObject.activeSelf == false;
            if (wasDisabled)
                gameObject.SetActive(true);
            
            // idx follows config order and becomes each group's page index; for example, the third
            // group is page 2.
            int idx = 0;
            List<TScrollList> scrolls = new List<TScrollList>();;
            _groupCategoryPage = new Dictionary<string, int>();
            foreach (var group in groups)
            {
                AddOrUpdateCollectionGroupElement(group, idx, scrolls);
                ++idx;
            }
            _collectionsScrollsByGender.Add(gender, scrolls);
            if (wasDisabled)
                gameObject.SetActive(false);
        }

        protected void AddOrUpdateCollectionGroupElement(TGroupData groupElementData, int idx, List<TScrollList> scrolls)
        {
            var scroll = GetScroll();
            var tab = GetTab();
            _tabsPanel.animatorTabs.Add(tab.animator);
            // The listener captures this tab's own page index, which it passes to the pager on
            // click.
            int iidx = idx;
            tab.button.onClick.RemoveAllListeners();
            tab.button.onClick.AddListener(() =>
            {
                pager.ScrollTo(iidx);
                if (onClickTab != null)
                    onClickTab(groupElementData.name);
            });
            
            // Only GiftGroup entries become reachable through GoToCategory, and a repeated group
            // string throws from Dictionary.Add.
            if (groupElementData is GiftGroup)
                _groupCategoryPage.Add((groupElementData as GiftGroup).group, idx);

            InitGroupScroll(scroll, groupElementData, tab);
            
            // New lists start disabled, and Initialize enables the ones that belong to the current
            // gender.
            scroll.Disable();
            
            scrolls.Add(scroll);
        }

        protected abstract List<TGroupData> GetGroupsDataFromGameConfig();

        protected virtual void InitGroupScroll(TScrollList groupScroll, TGroupData groupData, AnimatedTabButton groupTab)
        {
        }

        protected abstract void InitializeCategoryScrollList(TScrollList scroll, ProfileReadOnly profile, TParams parameters);

        #region ScrollPool

        protected TScrollList GetScroll()
        {
            // Pooled lists destroyed elsewhere compare equal to null under Unity's object
            // equality, so they are pruned before one is reused.
            _scrollsPool.RemoveAll(x => x == null);
            TScrollList scroll;
            if (_scrollsPool.Count == 0)
            {
                scroll = (TScrollList)Instantiate(_listScrollPrefab, scrollRect.content);
            }
            else
            {
                scroll = _scrollsPool[0];
                scroll.transform.SetParent(scrollRect.content);
                _scrollsPool.RemoveAt(0);
            }
            scroll.gameObject.SetActive(true);
            return scroll;
        }

        protected AnimatedTabButton GetTab()
        {
            _tabPool.RemoveAll(x => x == null);
            AnimatedTabButton tab = null;
            if (_tabPool.Count == 0)
            {
                tab = (AnimatedTabButton)Instantiate(_tabPrefab, _tabsPanel.transform);
            }
            else
            {
                tab = _tabPool[0];
                tab.transform.SetParent(_tabsPanel.transform);
                _tabPool.RemoveAt(0);
            }
            tab.gameObject.SetActive(true);
            return tab;
        }
        #endregion
        
        public void Reset()
        {
            // Each list and its tab button are destroyed immediately for all genders, rather than
            // returned to the pools.
            foreach (var collectionsScroll in _collectionsScrollsByGender)
            {
                foreach (var scroll in collectionsScroll.Value)
                {
                    DestroyImmediate(scroll.tabButton.gameObject);
                    DestroyImmediate(scroll.gameObject);
                }
            }
            _tabsPanel.animatorTabs.Clear();
            _collectionsScrollsByGender.Clear();
            _groupCategoryPage.Clear();
            // Clearing this flag makes the next Initialize rebuild the groups.
            _initialized = false;
        }
    }
}
