/*
 * Lobby panel that shows the local player's name, avatar and five counters: kisses, gifts, and the
 * amounts of three product types. The data comes from PlayerStats.readOnly.profile. Start
 * subscribes to product changes, wires a hint popup onto each counter's button, then fills the
 * avatar and counters. Any later product change redraws all counters. The settings and profile
 * buttons only forward their presses to events.
 */
using System;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Lobby
{
    public class ProfilePanel : ValidateMonoBehaviour
    {
        [SerializeField]
        private PlayerIcon _playerIcon;

        [SerializeField]        
        private NameFader _nameText;

        [SerializeField]
        private StatPanel _kissesStatsPanel;

        [SerializeField]
        private StatPanel _giftsStatsPanel;

        [SerializeField]
        private StatPanel _kickStatsPanel;

        [SerializeField]
        private StatPanel _chancesStatsPanel;

        [SerializeField]
        private StatPanel _wheelsStatsPanel;

        /// <summary>
        /// Single hint popup shared by all five stat buttons; each button shows it anchored to
        /// itself with its own text.
        /// </summary>
        [SerializeField]
        private PopupWithAds _hint;

        public PlayerIcon playerIcon { get { return _playerIcon; } }

        public event Action onSettingsPressed;
        public event Action onProfilePressed;

        public void OnSettingsButtonPressed()
        {
            if (onSettingsPressed != null)
            {
                onSettingsPressed();
            }
        }

        public void OnProfilePressed()
        {
            if (onProfilePressed != null)
            {
                onProfilePressed();
            }
        }

        public void UpdateStats()
        {
            // Without a profile, the name is blanked with no icon at small size and every counter
            // shows 0.
            if (PlayerStats.readOnly.profile != null)
            {
                _nameText.SetNameWithFader(PlayerStats.readOnly.profile.firstName, PlayerStats.readOnly.profile.GetActiveIcon(), IconSize.Large);
                _kissesStatsPanel.count = PlayerStats.readOnly.profile.kissesCount;
                _giftsStatsPanel.count = PlayerStats.readOnly.profile.giftsCount;
                // Kick, chance and wheel counters read product amounts rather than profile totals,
                // and those amounts are what onProductChanged reports on.
                _kickStatsPanel.count = PlayerStats.readOnly.profile.GetProductsAmount(ProductType.Kick);
                _chancesStatsPanel.count = PlayerStats.readOnly.profile.GetProductsAmount(ProductType.Chance);
                _wheelsStatsPanel.count = PlayerStats.readOnly.profile.GetProductsAmount(ProductType.WheelOfFortune);
            }
            else
            {
                _nameText.SetNameWithFader(String.Empty, null, IconSize.Small);
                _kissesStatsPanel.count = 0;
                _giftsStatsPanel.count = 0;
                _kickStatsPanel.count = 0;
                _chancesStatsPanel.count = 0;
                _wheelsStatsPanel.count = 0;
            }
        }

        public void UpdateAvatar()
        {
            // Passes the current profile as is, which may be null before the profile arrives.
            _playerIcon.Initialize(PlayerStats.readOnly.profile);
        }

        public void SetupHints()
        {
            // Kisses and gifts use the default AdsRewardType.none; only the three product counters
            // pass a reward type to the hint.
            SetHintButton(_kissesStatsPanel.transform, LocalizationData.instance.GetString("hint_kiss", "Number of kisses received"));
            SetHintButton(_giftsStatsPanel.transform, LocalizationData.instance.GetString("hint_gift", "Number of gifts received"));
            SetHintButton(_kickStatsPanel.transform, LocalizationData.instance.GetString("hint_kick", "Number of \"Kick\" bonuses"), AdsRewardType.kick);
            SetHintButton(_chancesStatsPanel.transform, LocalizationData.instance.GetString("hint_chance", "Number of bonuses \"Increased chances\""), AdsRewardType.chance);
            SetHintButton(_wheelsStatsPanel.transform, LocalizationData.instance.GetString("hint_wheel", "Number of bonuses \"Wheel of Fortune\""), AdsRewardType.wheelOfFortune);
        }

        public void OnHide()
        {
            // Stops the avatar icon from tracking active goods while the panel is hidden.
            _playerIcon.UnsubscribeFromActiveGoodsChanges();
        }

        #region MonoBehaviour

        private void Start()
        {
            // Paired with the unsubscription in OnDestroy.
            PlayerStats.readOnly.onProductChanged += OnProductChanged;

            SetupHints();
            UpdateAvatar();
            UpdateStats();
        }

        /// <summary>
        /// The container must carry a Button component; the handler is attached straight to its
        /// onClick.
        /// </summary>
        private void SetHintButton(Transform container, string text, AdsRewardType rewardType = AdsRewardType.none)
        {
            Button hintBtn = container.GetComponent<Button>();
            // Clears earlier listeners so calling SetupHints again replaces the handler instead of
            // stacking another one.
            hintBtn.onClick.RemoveAllListeners();
            hintBtn.onClick.AddListener(()=>
            {
                // The lambda captures this button's text and reward type, so each stat shows its
                // own hint.
                _hint.Show(hintBtn.transform, text, rewardType);
            });
        }

        #endregion

        #region Backend events

        private void OnDestroy()
        {
            // Checked because PlayerStats.readOnly may already be gone when the panel is
            // destroyed.
            if (PlayerStats.readOnly != null)
            {
                PlayerStats.readOnly.onProductChanged -= OnProductChanged;
            }
        }

        /// <summary>
        /// The changed type and amount are ignored; all counters are redrawn from the profile.
        /// </summary>
        private void OnProductChanged(ProductType type, ulong amount)
        {
            UpdateStats();
        }
       
        #endregion
    }
}
