/*
 * View of the clan search screen: it turns the search field, the sort dropdown and list taps into
 * calls on the screen's view model, and shows the list or the empty stub. Text changes are delayed
 * by half a second before a search, while a sort change saves the settings and searches at once.
 * The sort toggles are found among the children, marked from the saved settings and wired only on
 * the first Initialize, while every Initialize reloads the settings and searches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Clans
{
    [RequireComponent(typeof(Animator))]
    public class ClanSearchScreenView : SpinnerLoadingScreen<ClanSearchScreen>
    {

        [SerializeField]
        private VerticalScroller _verticalScroller;

        [SerializeField]
        private GameObject _clansStub;

        [SerializeField]
        private InputField _searchField;

        [SerializeField]
        private Animator _sortingDropdownAnimator;

        private Coroutine _searchingDelayRoutine;

        private const float _searchingDelay = 0.5f;

        private string _searchingText;
        public string searchingText { get { return _searchingText; } }

        private ClanSortingData _sortingData = new ClanSortingData();
        public ClanSortingData sortingData { get { return _sortingData; } }

        /// <summary>
        /// Cleared by the first CheckSorting so toggle setup and wiring happen once per view
        /// instance.
        /// </summary>
        private bool _isFirstLaunch = true;

        private Color _selectedColor = new Color(0.91f, 0.0f, 0.27f);
        private Color _unSelectedColor = Color.black;

        public void OnBackButtonPressed()
        {
            _viewModel.Back();
        }

        public void Initialize()
        {
            CheckSorting();
        }

        public void SetClansList(List<IScrollElementData> clansData)
        {
            _verticalScroller.SetData(clansData);
        }

        public void ShowClansStub()
        {
            _clansStub.SetActive(true);
        }

        public void HideClansStub()
        {
            _clansStub.SetActive(false);
        }

        public void OnSortingButtonPressed()
        {
            // Opens when the dropdown object is inactive or its "visible" flag is off, and closes
            // otherwise.
            if (!_sortingDropdownAnimator.gameObject.activeSelf || !_sortingDropdownAnimator.GetBool("visible"))
            {
                ShowDropdownSort();
            }
            else if (_sortingDropdownAnimator.gameObject.activeSelf || _sortingDropdownAnimator.GetBool("visible"))
            {
                HideDropdownSort();
            }
        }

        public void OnClanCreateButtonPressed()
        {
            _viewModel.CreateClans();
        }

        public void OnClearSearchField()
        {
            _searchField.text = string.Empty;
        }

        /// <summary>
        /// Runs for toggles turning both on and off, so the label colour follows the state, but
        /// only the toggle turning on changes the settings and searches.
        /// </summary>
        private void OnSelectingSort(TogglePlus toggle)
        {
            toggle.label.color = toggle.isOn ? _selectedColor : _unSelectedColor;
            if (!toggle.isOn) return;

            // Category 0 toggles set the sort type and category 1 toggles set the direction, where
            // parameter 1 means true.
            if (toggle.category == 0)
            {
                _sortingData.sortingType = toggle.parameter;
            }
            else if (toggle.category == 1)
            {
                _sortingData.sortingDirection = toggle.parameter == 1;
            }
            HideDropdownSort();
            StartSearching();
        }

        private void ShowDropdownSort()
        {
            _sortingDropdownAnimator.gameObject.SetActive(true);
            _sortingDropdownAnimator.SetBool("visible", true);
        }

        private void HideDropdownSort()
        {
            _sortingDropdownAnimator.SetBool("visible", false);
            // The flag is cleared before the object is turned off, so the Animator is still active
            // when it gets the change.
            _sortingDropdownAnimator.gameObject.SetActive(false);
        }

        private void StartSearching()
        {
            // Settings are saved before each search, so the next show restores the last choice.
            _sortingData.SaveData();
            _viewModel.SearchClans();
        }

        private void CheckSorting()
        {
            // Replaces the settings with the stored copy, so a show picks up values saved earlier.
            _sortingData = _sortingData.LoadData();
            StartSearching();
            if (!_isFirstLaunch) return;
            _isFirstLaunch = false;
            // Includes inactive children, since the dropdown is hidden when this runs.
            var allToggles = GetComponentsInChildren<TogglePlus>(true);

            // Marks the toggle whose parameter equals the saved value, e.g. saved direction true
            // selects the category 1 toggle with parameter 1.
            var sortingToggle = allToggles.FirstOrDefault(x => x.category == 0 && x.parameter == _sortingData.sortingType);
            if (sortingToggle != null)
            {
                sortingToggle.label.color = _selectedColor;
                sortingToggle.isOn = true;
            }
            var ascToggle = allToggles.FirstOrDefault(x => x.category == 1 && x.parameter == (_sortingData.sortingDirection ? 1 : 0));
            if (ascToggle != null)
            {
                ascToggle.label.color = _selectedColor;
                ascToggle.isOn = true;
            }

            // Listeners are added after the saved toggles are marked, so marking them does not run
            // OnSelectingSort and start a second search.
            foreach (var toggle in allToggles)
            {
                toggle.onValueChanged.RemoveAllListeners();
                // The lambda captures each toggle so the handler knows which toggle changed.
                toggle.onValueChanged.AddListener(a => OnSelectingSort(toggle));
            }
            HideDropdownSort();
        }

        private void OnClanElementClicked(IScrollElementData data)
        {
            var clanData = data as ClanSearchElementData;
            if (clanData != null)
                _viewModel.ShowSelectedClan(clanData.clanInfo.id);
        }

        private void OnSearchInputValueChanged(string txt)
        {
            // Ignores events that carry the same text as before, such as clearing a field that is
            // already empty.
            if (_searchingText == txt) return;

            _searchingText = txt;
            // Restarting the timer on each change means typing "ab" quickly gives one search 0.5 s
            // after "b".
            if (_searchingDelayRoutine != null)
            {
                StopCoroutine(_searchingDelayRoutine);
            }
            _searchingDelayRoutine = StartCoroutine(DelaySearching());
        }

        private IEnumerator DelaySearching()
        {
            yield return new WaitForSeconds(_searchingDelay);
            StartSearching();
        }

        private void Start()
        {
            // Subscriptions made here are removed in OnDestroy so a destroyed view gets no
            // callbacks.
            _verticalScroller.onElementClicked += OnClanElementClicked;
            _searchField.onValueChanged.AddListener(OnSearchInputValueChanged);
        }

        private void OnDestroy()
        {
            _verticalScroller.onElementClicked -= OnClanElementClicked;
            _searchField.onValueChanged.RemoveListener(OnSearchInputValueChanged);
        }
    }
}
