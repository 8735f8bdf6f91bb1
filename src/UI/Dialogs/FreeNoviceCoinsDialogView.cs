/*
 * View that builds one reward widget per configured bonus day and lays the widgets out in a
 * vertical grid. It sets localized title and description texts, and forwards the pick-up press to
 * the model. ShowAnim animates the widget for the current day and passes Hide as that animation's
 * callback.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.UI.Room;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Network;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    public class FreeNoviceCoinsDialogView : AnimatedAppearDialogView<FreeNoviceCoinsDialog>
    {
        [SerializeField] private Button _pickUpButton = null;
        [SerializeField] private VerticalGridLayout _verticalGrid = null;
        [SerializeField] private Text _titleText = null;
        [SerializeField] private Text _descText = null;
        
        private List<ADailyRewardView> _dailyRewardViews;

        private FreeNoviceBonusOffersData _freeNoviceBonusOffersData;

        public void Initialize(FreeNoviceBonusOffersData freeNoviceBonusOffersData)
        {
            _pickUpButton.interactable = true;
            _freeNoviceBonusOffersData = freeNoviceBonusOffersData;
            InitializeLocales();
            // Each call replaces the widget list, so ShowAnim indexes the widgets from the latest
            // Initialize.
            _dailyRewardViews = new List<ADailyRewardView>();
            DailyRewardViewFactory factory = new DailyRewardViewFactory();
            GameObject[] items = new GameObject[_freeNoviceBonusOffersData.freeNoviceBonuses.Count];

            int i = 0;

            foreach (FreeNoviceBonusData data in _freeNoviceBonusOffersData.freeNoviceBonuses)
            {
                // Every widget receives the current day, so each one can style itself relative to
                // it.
                var widget = factory.Create(data, _freeNoviceBonusOffersData.currentDay);
                _dailyRewardViews.Add(widget);
                items[i] = widget.gameObject;
                i++;
            }

            _verticalGrid.Initialize(items);
        }
        
        private void InitializeLocales()
        {
            _titleText.text = LocalizationData.instance.GetString(_freeNoviceBonusOffersData.titleKey, "Free coins every day!");
            _descText.text = LocalizationData.instance.GetString(_freeNoviceBonusOffersData.descriptionKey, "Come back tomorrow and get even more!");

            // An empty description key hides the description, even though GetString may already
            // have filled in its fallback text.
            if (_freeNoviceBonusOffersData.descriptionKey == String.Empty)
                _descText.gameObject.SetActive(false);
        }

        public void OnPickUpButtonPressed()
        {
            // The button stays disabled until the next Initialize, so repeated presses cannot send
            // more requests.
            _pickUpButton.interactable = false;
            _model.GetFreeCoins();
        }
        
        public void ShowAnim()
        {
            // currentDay is a zero-based index into the widgets and must be below their count. For
            // example, with 7 bonuses and currentDay 2, the third widget animates.
            _dailyRewardViews[_freeNoviceBonusOffersData.currentDay].Animate(Hide);
        }
    }
}
