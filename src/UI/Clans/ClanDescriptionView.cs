/*
 * Fills a clan info panel from plain values: points, member count, description text and a remotely
 * loaded emblem. It also decides whether the join section is shown and whether its button can be
 * used. Initialize clears every button listener before adding new ones, so the same view can be
 * reused for another clan without stacking handlers. When joining is blocked, a question button
 * opens a hint popup giving the reason, and the points button opens a popup that explains clan
 * points. UpdateClanPoints later refreshes only the points label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;
using Kiss.Config;
using Mellemex.Utils.UI;
using Mellemex.Utils;
using Kiss.UI.Common;

namespace Kiss.UI.Clans
{
    public class ClanDescriptionView : ValidateMonoBehaviour
    {
        [Header ("Controls")]
        [SerializeField] private Text _points;
        [SerializeField] private Text _participants;

        [SerializeField] private TextWithImages _description;

        [SerializeField] private RemoteRawImage _emblem;
        [SerializeField] private ImageEx _emblemMock;

        [SerializeField] private GameObject _joinSection;
        [SerializeField] private Button _joinButton;

        [SerializeField] private Button _questionButton;
        [SerializeField] private RectTransform _questionButtonRect;

        [SerializeField] private Button _clanPointsButton;
        [SerializeField] private RectTransform _clanPointsButtonRect;

        [SerializeField] private PopupWithText _hintPopup;

        public Action onJoinToClan;

        public void Initialize(bool isPlayerInClan, bool isThisMyClan, bool isClosed, int icon, string description, float points, int usersCount, int maxUsersCount)
        {
            // All three buttons are cleared before any listener is added, so repeated Initialize
            // calls leave one handler per button rather than accumulating them.
            _joinButton.onClick.RemoveAllListeners();
            _questionButton.onClick.RemoveAllListeners();
            _clanPointsButton.onClick.RemoveAllListeners();
            _clanPointsButton.onClick.AddListener(() => ShowPopup(_clanPointsButtonRect, LocalizationData.instance.GetString("clan_points_description", "The number of points of the club league that the club scored in the current round")));
            
            if (isThisMyClan)
            {
                _joinSection.SetActive(false);
            }
            else
            {
                _joinSection.SetActive(true);
                
                // The lambda reads onJoinToClan when the button is clicked, not now, so a handler
                // assigned after Initialize is still the one called.
                _joinButton.onClick.AddListener(() => onJoinToClan());

                // Only the first matching reason is used: a closed clan at 50/50 members shows the
                // closed-club message, not the full-club one.
                if (isClosed)
                    BlockJoining(LocalizationData.instance.GetString("clan_lock_description", "Now you can not join the club, as it is necessary to invite the owner of the club"));
                else if (usersCount >= maxUsersCount)
                    BlockJoining(LocalizationData.instance.GetString("clan_lock_description_max", "Now you can not join the club, as the number of participants is maximally"));
                else if (isPlayerInClan)
                    BlockJoining(LocalizationData.instance.GetString("clan_lock_description_inclan", "You can not join clubs, because you already have one"));
                else
                {
                    // With no reason to block, the join button is usable and the question button
                    // is hidden.
                    _joinButton.interactable = true;
                    _questionButton.gameObject.SetActive(false);
                }
            }

            // The placeholder emblem stays visible until the remote image finishes loading, and
            // the load callback hides it; if there is no clans config, the placeholder is never
            // hidden.
            _emblemMock.gameObject.SetActive(true);

            _points.text = points.ToEngineeringNotation();
            // For example, 12 members with a cap of 30 gives "12/30".
            _participants.text = usersCount.ToString() + "/" + maxUsersCount.ToString();

            _description.textWithImages = description;

            if (SingletonMonoBehaviour<GameConfig>.instance.clans != null)
            {
                string path = SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(icon);
                _emblem.Load(path, 0.3f, () => _emblemMock.gameObject.SetActive(false));
            }

        }

        public void UpdateClanPoints (float points)
        {
            _points.text = points.ToEngineeringNotation();
        }
        
        /// <summary>
        /// Disables joining and makes the question button show this reason. Initialize calls it at
        /// most once, after the question button's listeners were cleared.
        /// </summary>
        private void BlockJoining(string description)
        {
            _joinButton.interactable = false;
            _questionButton.gameObject.SetActive(true);
            _questionButton.onClick.AddListener(() => ShowPopup(_questionButtonRect, description));
        }

        private void ShowPopup(RectTransform target, string text)
        {
            // Converts the button's rect into the ScreenRect coordinate space so the popup can be
            // placed next to the button that opened it.
            _hintPopup.Show(target.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform), text);
        }
    }
}
