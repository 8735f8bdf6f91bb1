/*
 * Drives the page that lists chat dialogs. It hands dialog entries to a vertical scroller and
 * forwards element clicks and every search field change to callbacks supplied through Initialize.
 * It toggles a search panel through an Animator "Show" flag and shows placeholder objects for an
 * empty list or an empty search. The click and search handlers skip a null callback, so input
 * before Initialize is ignored. Updating a dialog moves it to the top by rewriting each widget's
 * data in the new order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Dialogs;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.UserDialogs
{
    public class DialogsPageView : MonoBehaviour
    {
        [SerializeField]
        private VerticalScroller _verticalScroller = null;
        [SerializeField]
        private InputField _searchInputField = null;
        [SerializeField]
        private GameObject _dialogStub = null;
        [SerializeField]
        private GameObject _searchStub = null;
        [SerializeField]
        private Counter _unreadMessagesCounter;
    
        /// <summary>
        /// This is fetched in Awake from the same GameObject, so the page needs an Animator
        /// component.
        /// </summary>
        private Animator _animator;
        private Action<IScrollElementData> _onDialogElementClicked;
        private Action<string> _onSearchClicked;

        public void Initialize(Action<IScrollElementData> onDialogElementClicked, Action<string> onSearchClicked)
        {
            _onDialogElementClicked = onDialogElementClicked;
            _onSearchClicked = onSearchClicked;
        }

        public void SetUnreadCount(int count)
        {
            _unreadMessagesCounter.count = count;
        }

        public void SetDialogsList(List<IScrollElementData> dialogs)
        {
            // The Select is an identity projection; ToList gives the scroller a new list instead
            // of the caller's.
            _verticalScroller.SetData(
                dialogs.Select(x => { return x; })
                    .ToList());
        }

        public void OnSearchButtonPressed()
        {
            // The animator can start disabled. The first press enables it, and each press then
            // flips the Show flag.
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
            _searchInputField.text = string.Empty;
        }

        public void CreateNewDialog(IScrollElementData dialogData)
        {
            _verticalScroller.AddDataToTop(dialogData);
            // In a ScrollRect, a normalized position of Vector2.up is the top, so the newly added
            // entry comes into view.
            _verticalScroller.scrollRect.normalizedPosition = Vector2.up;
        }

        public void UpdateDialog(DialogElementData dialog)
        {
            if (dialog == null)
            {
                return;
            }

            // Entries with missing dialog or user info on either side are skipped, and only the
            // first entry matching the user id is updated.
            for (int i = 0; i < _verticalScroller.data.Count; i++)
            {
                DialogElementData data = _verticalScroller.data[i] as DialogElementData;
                if (data == null || data.dialog == null || data.dialog.userInfo == null || dialog.dialog == null || dialog.dialog.userInfo == null)
                {
                    continue;
                }
                if (data.dialog.userInfo.userId == dialog.dialog.userInfo.userId)
                {
                    data.dialog = dialog.dialog;
                
                    // Example: with entries A, B, C and C updated, the new order is C, A, B.
                    // Widget slot j then receives newOrderData[j].
                    List<IScrollElementData> newOrderData = new List<IScrollElementData>();
                    newOrderData.AddRange(_verticalScroller.data);
                    newOrderData.Remove(data);
                    newOrderData.Insert(0, data);

                    for (int j = 0; j < _verticalScroller.data.Count; j++)
                    {
                        _verticalScroller.SetDataInWidget(j, newOrderData[j]);
                    }
                    break;
                }
            }

        }

        public void ShowDialogsStub()
        {
            _dialogStub.SetActive(true);
        }
    
        public void HideDialogsStub()
        {
            _dialogStub.SetActive(false);
        }
    
        public void ShowSearchStub()
        {
            // The search stub stays hidden while the no-dialogs stub is active in the hierarchy,
            // so only one placeholder shows.
            if (!_dialogStub.activeInHierarchy)
            {
                _searchStub.SetActive(true);
            }
        }

        public void HideSearchStub()
        {
            _searchStub.SetActive(false);
        }

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void Start()
        {
            // This fires on every text change, not only on submit, so the search callback runs as
            // the user types.
            _searchInputField.onValueChanged.AddListener(x => { OnSearch(); });
            _verticalScroller.onElementClicked += OnDialogElementClicked;
        }

        private void OnSearch()
        {
            if (_onSearchClicked != null)
            {
                _onSearchClicked(_searchInputField.text);
            }
        }

        private void OnDialogElementClicked(IScrollElementData data)
        {
            if (_onDialogElementClicked != null)
            {
                _onDialogElementClicked(data);
            }
        }
    }
}
