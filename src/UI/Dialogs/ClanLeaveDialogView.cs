/*
 * Builds the clan leave dialog: texts and button handlers come from ClanLeaveDialogData, and an
 * optional list of players lets the user pick one before the main button can be pressed.
 * Initialize rebinds every button on each call. SetUpPlayersList then either hides the list and
 * enables the button, or rebuilds one row per player. Picking a row moves the selection frame onto
 * it and stores the profile that the main button's callback later receives.
 */
using System;
using System.Collections.Generic;
using Kiss.Advertisement;
using Kiss.Player;
using Kiss.UI.Clans;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class ClanLeaveDialogView:AnimatedAppearDialogView<ClanLeaveDialog>
    {
        [Header("Controls")]
        [SerializeField] private Text _title = null;
        [SerializeField] private Text _description = null;
        [SerializeField] private Button _button = null;
        [SerializeField] private Text _buttonName = null;
        [SerializeField] private Button _backButton = null;
        [SerializeField] private Button _closeButton = null;
        
        [SerializeField] private ScrollRect _playersList = null;
        [SerializeField] private RectTransform _selectFrame = null;

        [Header("Prefabs")] 
        [SerializeField] private ClanParticipaterVerticalView _profileButtonPrefab = null;

        /// <summary>
        /// Last picked profile, passed to onButtonPressed.
        /// </summary>
        private Profile _selectedProfile;
        
        private List<ClanParticipaterVerticalView> _participaters = new List<ClanParticipaterVerticalView>();

        public void Initialize(ClanLeaveDialogData data)
        {
            // The frame stays hidden until a row is picked.
            _selectFrame.gameObject.SetActive(false);
            
            _title.text = data.title;
            _description.text = data.description;
            _buttonName.text = data.button;

            // Clear all listeners
            _button.onClick.RemoveAllListeners();
            _backButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();

            // Set button action
            if (data.onButtonPressed == null)
            {
                // Without a callback the main button just closes the dialog.
                _button.onClick.AddListener(this.Hide); 
            }
            else
            {
                _button.onClick.AddListener(() =>
                {
                    // The profile is read at press time, so the callback gets whatever was picked
                    // last.
                    data.onButtonPressed(_selectedProfile);
                });
            }
            _backButton.onClick.AddListener(this.Hide);
            _closeButton.onClick.AddListener(this.Hide);

            SetUpPlayersList(data.playersForOwnerPosition);
        }

        private void SetUpPlayersList(List<Profile> playersForOwnerPosition)
        {
            if (playersForOwnerPosition == null || playersForOwnerPosition.Count == 0)
            {
                // With no candidates the list is hidden and the button works at once.
                _playersList.gameObject.SetActive(false);
                _button.interactable = true;
                return; // No need to select owner
            }
                
            _playersList.gameObject.SetActive(true);
            // The button stays disabled until a player is picked.
            _button.interactable = false;
            
            foreach (var participater in _participaters)
            {
                // Rows from an earlier Initialize are destroyed so they are not duplicated.
                Destroy(participater.gameObject);
            }
            _participaters.Clear();
            _participaters = new List<ClanParticipaterVerticalView>(playersForOwnerPosition.Count);

            foreach (var player in playersForOwnerPosition)
            {
                var participaterButton = Instantiate(_profileButtonPrefab,_playersList.content);
                _participaters.Add(participaterButton);
                
                participaterButton.Initialize(player);
                participaterButton.onButtonClick = (rc, profile) => {

                    // The frame is reparented to the clicked row and placed at its anchor.
                    _selectFrame.SetParent(rc);
                    _selectFrame.anchoredPosition = Vector2.zero;
                    _selectFrame.gameObject.SetActive(true);
                    _selectedProfile = profile;
                    _button.interactable = true;
                };
            }
        }
    }
}
