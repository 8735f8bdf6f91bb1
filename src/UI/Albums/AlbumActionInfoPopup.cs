/*
 * Arrow popup whose description is the sticker action's text, with "{{number}}" replaced by the
 * action's count, shown at the given rect.
 */
using Kiss.Albums;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Albums
{
    public class AlbumActionInfoPopup : PopupWithArrow
    {
        [SerializeField]
        private Text _description;

        public void Show(Rect point, StickerAction action)
        {
            _description.text = action.description.Replace("{{number}}", action.count.ToString());
            Show(point);
        }
    }
}
