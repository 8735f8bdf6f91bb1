/*
 * Shows one album action column header: an icon loaded from the configured URL for the action, a
 * "current/required" count, and a marker whose visibility also serves as the column's selected
 * state. A press is passed to the callback given at initialization.
 */
using System;
using Kiss.Albums;
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Albums
{
    public class AlbumColumnCounter : MonoBehaviour
    {
        [SerializeField] private RemoteRawImage _icon;
        [SerializeField] private ImageAppearController _columnMarker;
        [SerializeField] private Text _count;

        private Action<AlbumColumnCounter> _onPressed;

        public bool columnSelected
        {
            get { return _columnMarker.visible; }
            set { _columnMarker.visible = value; }
        }

        public ImageAppearController columnMarker
        {
            get { return _columnMarker; }
        }

        public StickerAction action { get; private set; }

        public void Initialize(StickerAction action, int current, Action<AlbumColumnCounter> onPressed)
        {
            _onPressed = onPressed;
            this.action = action;
            _icon.Load(GameConfig.instance.albums.GetActionIconURL(action.actionId));
            // Example: current 3 with action.count 5 shows "3/5". The value is not clamped, so
            // current 7 shows "7/5".
            _count.text = current + "/" + action.count;
        }

        public void OnPressed()
        {
            if (_onPressed != null)
            {
                _onPressed(this);
            }
        }
    }
}
