/*
 * Sticker-album sale badge. Setup starts a countdown to the given end time, writes the multiplier
 * caption and shows the badge, and a click opens the x2 stickers dialog.
 */
using System;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Leagues
{
    public class SaleStickerAlbumStickers : MonoBehaviour
    {
        [SerializeField]
        private Timer _timer = null;
        [SerializeField]
        private Animator _animator = null;
        [SerializeField]
        private Text _caption = null;

        private bool _isVisible;

        public Timer timer
        {
            get
            {
                return _timer;
            }
        }

        public bool isVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                // The animator parameter is set together with the stored flag, so isVisible
                // reflects the last requested state.
                _animator.SetBool("visible", value);
                this._isVisible = value;
            }
        }

        public void Setup(DateTime remainTime, int coef)
        {
            this._timer.endTime = remainTime;
            // Every "2" character in the localized text is replaced; for example, "x2 for
            // stickers!" with coef 3 becomes "x3 for stickers!".
            this._caption.text = LocalizationData.instance.GetString("unity_sale_x2_album_stickers", "x2 for stickers!").Replace("2", coef.ToString());
            isVisible = true;
        }

        public void OnClickSaleSticker()
        {
            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<X2StickersDialog>();
        }
    }
}
