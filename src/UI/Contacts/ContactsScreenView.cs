/*
 * View for the contacts screen. It forwards back, search and contact taps to ContactsScreen. It
 * also gives the view model methods to fill the scroller, toggle the two empty-state stubs and
 * show or hide the contacts banner ad. Search runs on every edit of the input field because Start
 * subscribes OnSearch to its value changes; the search button only toggles the panel animation.
 */
using System.Collections.Generic;
using Kiss.Advertisement;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Contacts
{
    [RequireComponent(typeof(Animator))]
    public class ContactsScreenView : SpinnerLoadingScreen<ContactsScreen>
    {
        [SerializeField]
        private VerticalScroller _verticalScroller;
        [SerializeField]
        private InputField _searchInputField;
        [SerializeField]
        private GameObject _contactsStub;
        [SerializeField]
        private GameObject _searchStub;
        [SerializeField]
        private RectTransform _header;
        [SerializeField]
        private GameObject _adsPanel;
        
        private Animator _animator;
        
        public void OnBackButtonPressed()
        {
            _viewModel.Back();
        }

        public void OnSearch()
        {
            _viewModel.Search(_searchInputField.text);
        }

        public void OnSearchButtonPressed()
        {
            // The first press switches the animator on, then each press flips its "Show" bool.
            if (!_animator.enabled)
            {
                _animator.enabled = true;
            }
            if (_animator.GetBool("Show"))
            {
                _animator.SetBool("Show", false);
            }
            else
            {
                _animator.SetBool("Show", true);
            }
        }

        public void OnClearSearchField()
        {
            HideSearchStub();
            
            // If the field held text, clearing it fires onValueChanged, which runs Search with an
            // empty query and restores the full list.
            _searchInputField.text = string.Empty;
        }

        public void SetContactsList(List<IScrollElementData> contactsData)
        {
            _verticalScroller.SetData(contactsData);
        }
        
        public void ShowContactsStub()
        {
            _contactsStub.SetActive(true);
        }

        public void HideContactsStub()
        {
            _contactsStub.SetActive(false);
        }
        
        public void ShowSearchStub()
        {
            // The search stub appears only while the contacts stub is hidden, so having no
            // contacts takes precedence over having no matches.
            if (!_contactsStub.activeInHierarchy)
            {
                _searchStub.SetActive(true);
            }
        }

        public void HideSearchStub()
        {
            _searchStub.SetActive(false);
        }
        
        public void CheckAds()
        {
            // The ad panel and the banner both follow the "banner_contacts" ad point, which is
            // checked on every show.
            if (SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive("banner_contacts"))
            {
                _adsPanel.SetActive(true);
                ShowAds();
            }
            else
            {
                _adsPanel.SetActive(false);
                HideAds();
            }
        }

        public void HideAds()
        {
            SingletonMonoBehaviour<Advertising>.instance.HideBannerAds();
        }

        private void ShowAds()
        {
            SingletonMonoBehaviour<Advertising>.instance.ShowBannerAds("banner_contacts");
        }
        
        private void Awake()
        {
            // RequireComponent guarantees the Animator exists.
            _animator = GetComponent<Animator>();
        }

        private void Start()
        {
            _searchInputField.onValueChanged.AddListener(x=>OnSearch());

            _verticalScroller.onElementClicked += OnContactElementClicked;
        }

        private void OnContactElementClicked(IScrollElementData data)
        {
            // Row widgets forward element data, not row data, so this cast yields the tapped
            // contact.
            var temp = (data as ContactsElementData);
            
            _viewModel.ShowTargetProfile(temp.userInfo);
        }
    }
}
