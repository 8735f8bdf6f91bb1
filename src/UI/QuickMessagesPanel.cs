/*
 * Builds a panel of quick-message buttons from the game config. Initialize sets the caption and
 * creates one widget per configured entry under the placeholder. Each widget's click reports that
 * entry's message id. SetQuickMessageGender then switches every tracked widget's text between the
 * female and male variants, so it depends on Initialize having filled the list. When the config
 * section is null, Initialize returns before touching the list or the caption.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class QuickMessageWidget : MonoBehaviour
    {
        [SerializeField]
        private TextWithImages _quickText;

        [SerializeField]
        private Button _quickButton;

        private QuickMessageData _data;

        public void SetData(QuickMessageData data, Action<string> onQuickButtonPressed)
        {
            _data = data;
            // Existing listeners are removed first so that calling SetData again leaves exactly
            // one handler on the button.
            _quickButton.onClick.RemoveAllListeners();
            _quickButton.onClick.AddListener(
                ()=>
                {
                    if (onQuickButtonPressed != null)
                    {
                        // The id is read from _data when the click happens, so a later SetData
                        // changes which id is reported.
                        onQuickButtonPressed(_data.msgId);
                    }
                });
        }

        public void SetTextByGender(Gender gender)
        {
            // Any value other than Female selects the male text, and SetData must have run first
            // so that _data is set.
            _quickText.textWithImages = (gender == Gender.Female) ? _data.txtFemale : _data.txtMale;
        }
    }

    public class QuickMessagesPanel : MonoBehaviour
    {
        [SerializeField]
        private TextWithImages _quickMessagesPanelCaption;

        [SerializeField]
        private QuickMessageWidget _quickMessageWidgetPrefab;

        [SerializeField]
        private RectTransform _quickMessagesPanelPlacehoder;

        private List<QuickMessageWidget> _messageButtonsList = new List<QuickMessageWidget>();

        public void Initialize(Action<string> onQuickMessagePressed)
        {
            if (SingletonMonoBehaviour<GameConfig>.instance.quickMessagesConfig == null)
            {
                return;
            }

            // Only the tracking list is emptied, so later gender updates reach just the widgets
            // created below.
            _messageButtonsList.Clear();

            _quickMessagesPanelCaption.textWithImages = SingletonMonoBehaviour<GameConfig>.instance.quickMessagesConfig.caption;

            foreach (QuickMessageData config in SingletonMonoBehaviour<GameConfig>.instance.quickMessagesConfig.list)
            {
                // The prefab's GameObject is cloned under the placeholder, and the widget
                // component is taken from the clone.
                var button = Instantiate(_quickMessageWidgetPrefab.gameObject, _quickMessagesPanelPlacehoder).GetComponent<QuickMessageWidget>();
                button.SetData(config, onQuickMessagePressed);
                _messageButtonsList.Add(button);
            }
        }

        public void SetQuickMessageGender(Gender gender)
        {
            foreach (var quickMessageButton in _messageButtonsList)
            {
                quickMessageButton.SetTextByGender(gender);
            }
        }

    }
}
