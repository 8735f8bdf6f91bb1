/*
 * One row in the action league list. It shows a contest user's points, name with icons and clan
 * emblem, avatar and points icon. It can also show a place label with a medal sprite for places 1
 * to 3 and a selection highlight. Clicking the row raises onButtonClicked with the user's short
 * profile, and Initialize can be called again on the same row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Kiss.Albums;
using Kiss.UI.Common;

namespace Kiss.UI.ActionLeague
{
    public class PlayerActionLeagueSlotView : ValidateMonoBehaviour
    {
        public event Action<ShortProfileReadOnly> onButtonClicked;

        [Header("Controls")]
        [SerializeField]
        private Button _button;
        [SerializeField]
        private ImageEx _placeIcon;
        [SerializeField]
        private Text _place;
        [SerializeField]
        private PlayerAvatar _avatar;
        [SerializeField]
        private TextWithImages _name;
        [SerializeField]
        private ImageEx _pointsIcon;
        [SerializeField]
        private Text _points;
        [SerializeField]
        private ImageEx _select;

        [Header("Options")]
        [SerializeField]
        private Sprite[] _allPlaces;
        [SerializeField]
        private Color _regularPlaceColor = Color.black;
        [SerializeField]
        private Color _prizePlaceColor = Color.white;
        [SerializeField]
        private Color _myPlaceColor;

        private ContestUserReadOnly _user;

        /// <summary>
        /// The place is passed separately from the user. When isShowPlace is false, both the label
        /// and the medal are hidden.
        /// </summary>
        public void Initialize(ContestUserReadOnly user, int place, int contestPoints, SpriteRef iconPoints, bool isSelected, bool isShowPlace = true)
        {
            gameObject.SetActive(true);
            _user = user;
            _points.text = contestPoints.ToString();
            _name.textWithImages = user.user.GetNameWithIconsAndClanEmblem(IconSize.Small);
            _avatar.LoadAvatar(_user.user.photo);
            _pointsIcon.sprite = iconPoints;

            if (isShowPlace)
            {
                _place.gameObject.SetActive(true);
                _place.text = place.ToString() + ".";
                // Example: place 2 shows "2." with _allPlaces[1], while place 7 shows "7." with no
                // medal.
                switch (place)
                {
                    case 1:
                        _place.color = _prizePlaceColor;
                        _placeIcon.sprite = _allPlaces[0];
                        _placeIcon.gameObject.SetActive(true);
                        break;
                    case 2:
                        _place.color = _prizePlaceColor;
                        _placeIcon.sprite = _allPlaces[1];
                        _placeIcon.gameObject.SetActive(true);
                        break;
                    case 3:
                        _place.color = _prizePlaceColor;
                        _placeIcon.sprite = _allPlaces[2];
                        _placeIcon.gameObject.SetActive(true);
                        break;
                    default:
                        _placeIcon.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                _place.gameObject.SetActive(false);
                _placeIcon.gameObject.SetActive(false);
            }

            // The place colour is set here in every case, replacing the colour chosen in the
            // switch above.
            if (isSelected)
            {
                _place.color = _myPlaceColor;
                _select.gameObject.SetActive(true);
            }
            else
            {
                _place.color = _regularPlaceColor;
                _select.gameObject.SetActive(false);
            }

            // Clearing the listener first leaves one handler per row, even after repeated
            // Initialize calls.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => onButtonClicked.Dispatch(_user.user));
        }
    }
}
