/*
 * View listing friends that can be joined. With no candidates, it shows a description and a button
 * instead of the list. Otherwise, it adds one profile widget per player and sizes the scroll
 * viewport to fit the rows, up to a maximum height.
 */
using System;
using System.Collections.Generic;
using Kiss.Player;
using Kiss.UI.Dialogs;
using Kiss.UI.Room;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class JoinFriendDialogView : AnimatedAppearDialogView<JoinFriendDialog>
    {
        [SerializeField] private Text _description;
        [SerializeField] private Button _button;
        
        [SerializeField] private ScrollRect _playersList;
        [SerializeField] private float _maxVieportHeight = 0;
        
        [Header("Prefabs")]
        [SerializeField] private JoinFriendElementWidget _profileButtonPrefab = null;
        
        private GridLayoutGroup _contentGrid;
        private RectTransform _scrollRT;
        
        public void Initialize(JoinFriendDialogData data)
        {
            // The grid is searched among inactive children too, so it is found even while the list
            // is hidden.
            _contentGrid = _playersList.GetComponentInChildren<GridLayoutGroup>(true);
            _scrollRT = _playersList.GetComponent<RectTransform>();
            SetUpPlayersList(data.playersForJoin, data.onUserPressed);
        }
        
        private void SetUpPlayersList(List<ShortProfile> playersForJoin, Action<ShortProfile> onUserPressed)
        {
            // A null list is treated the same as an empty one.
            if (playersForJoin == null || playersForJoin.Count == 0)
            {
                _playersList.gameObject.SetActive(false);
                _description.gameObject.SetActive(true);
                _button.gameObject.SetActive(true);
            }
            else
            {
                _playersList.gameObject.SetActive(true);
                _description.gameObject.SetActive(false);
                _button.gameObject.SetActive(false);
                foreach (ShortProfile player in playersForJoin)
                {
                    JoinFriendElementWidget avatar = Instantiate(_profileButtonPrefab, _playersList.content);
                    avatar.Initialize(player);
                    // Every widget shares the same callback, which receives that widget's profile.
                    avatar.onButtonClick = onUserPressed;
                }

                // Rows are the player count divided by the grid's constraint count, rounded up.
                // For example, cell height 100, spacing 10, 5 players and constraintCount 2 give
                // ceil(2.5) = 3 rows, so 3 × 110 = 330.
                float neededHeight = (_contentGrid.cellSize.y + _contentGrid.spacing.y) * Mathf.Ceil((float)playersForJoin.Count / (float)_contentGrid.constraintCount);
                
                // Above the cap, the viewport is clamped and the ScrollRect is enabled so the list
                // can scroll. Below it, the viewport fits the content exactly and scrolling is
                // turned off.
                if (neededHeight > _maxVieportHeight)
                {
                    _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, _maxVieportHeight);
                    _playersList.enabled = true;
                }
                else
                {
                    _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, neededHeight);
                    _playersList.enabled = false;
                }
                // Forces the grid to place the new children now, rather than on the next layout
                // pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_contentGrid.GetComponent<RectTransform>());
            }
        }
    }
}
