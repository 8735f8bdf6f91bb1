/*
 * Popup pointing at a pressed sticker. Show opens it at the given rect, turns on the line marker,
 * and fills the caption, name, collected count, action description and large icon. Hide turns the
 * marker off again before the base hide. Show must run before Hide, since Hide uses the marker
 * that Show stored.
 */
using UnityEngine;
using Kiss.Albums;
using Kiss.Utils;
using Kiss.Stats;
using System.Linq;
using Mellemex.Utils;
using Kiss.Config;
using System;
using Collection = Kiss.Albums.Collection;

namespace Kiss.UI.Albums
{
    public class AlbumStickerPreviewPopup : PopupWithArrow
    {
        [SerializeField] private UnityEngine.UI.Text _caption;
        [SerializeField] private UnityEngine.UI.Text _nameAndCount;
        [SerializeField] private UnityEngine.UI.Text _description;
        [SerializeField] private RemoteRawImage _icon;
        [SerializeField] private Material _grayscale;

        private IAppearController _lineMarker;

        public void Show(Rect point, IAppearController lineMarker, Collection collection, Sticker sticker, StickerAction action)
        {
            base.Show(point);

            _lineMarker = lineMarker;
            _lineMarker.visible = true;

            _caption.text = LocalizationData.instance.GetString("album_collection_caption", "Collection\n\"{name}\"").Replace("{name}", collection.name);
            // The count stays 0 when the player's stats hold no entry for this collection, or no
            // entry for this sticker in it.
            int collectedCount = 0;
            var collectionObj = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.albums.collections.FirstOrDefault(x => x.collectionId == collection.collectionId);
            if (collectionObj != null)
            {
                var stickerObj = collectionObj.stickers.FirstOrDefault(x => x.stickerId == sticker.id);
                if (stickerObj != null)
                {
                    collectedCount = stickerObj.count;
                }
            }
            // A null or empty sticker name becomes an empty string, so {name} is still replaced.
            _nameAndCount.text = LocalizationData.instance.GetString("album_sticker_caption_with_count", "<b>{name}</b>\nCollected <color=#e60045FF>{amount} items</color>").Replace("{name}", string.IsNullOrEmpty(sticker.name) ? string.Empty : sticker.name).Replace("{amount}", collectedCount.ToString()) ;

            // With no description the field keeps whatever text it already had; otherwise
            // {{number}} becomes the action count, e.g. 3.
            if (!string.IsNullOrEmpty(action.description))
            {
                _description.text = action.description.Replace("{{number}}", action.count.ToString());
            }

            _icon.Load(GameConfig.instance.albums.GetStickerIconURL(sticker.id, false), 0.3f);
        }

        public override void Hide()
        {
            _lineMarker.visible = false;
            base.Hide();
        }
    }
}
