/*
 * EmblemData pairs a display name with an emblem icon index. The widget shows that name shortened
 * to maxCharInName, loads the emblem image from the URL the game config gives for the icon, and
 * reports clicks with its own transform and the data it was given.
 */
using System;
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Clans
{
    public class EmblemData
    {
        public string name;
        public int icon;
    }

    public class ClanEmblemElementWidget : ValidateMonoBehaviour
    {
        [Header("Controls")]
        [SerializeField] private Button _playerButton;

        [SerializeField] private RemoteRawImage _emblem;
        [SerializeField] private TextWithImages _name;

        [Header("Options")]
        [SerializeField] private int maxCharInName = 15;

        public Action<Transform, EmblemData> onButtonClick;
        private EmblemData _data;

        public void Initialize(EmblemData data)
        {
            _data = data;
            // A null or empty name leaves whatever text the label already had.
            if (!string.IsNullOrEmpty(_data.name)) { 
               _name.textWithImages = _data.name.GetShortString(maxCharInName);
            }
            _emblem.Load(SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(_data.icon), 0.3f);
            _playerButton.onClick.RemoveAllListeners();
            // Clearing listeners first means a reused widget reports only its latest data once per
            // click.
            _playerButton.onClick.AddListener(() => onButtonClick(transform, _data));
        }
    }
}
