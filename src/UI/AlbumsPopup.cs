/*
 * Shows a header popup when a sticker is received for the first time. Show loads the sticker icon
 * from a URL built by the game config and looks up the sticker's name in the config's collections.
 * It then fills a localized description, restarts an auto-hide timer and sends a statistics event.
 * The albums button opens the album screen through the loading screen and hides the popup. The
 * close button stops every coroutine and hides it.
 */
using System.Collections;
using Kiss.Albums;
using Kiss.Config;
using Kiss.Network;
using Kiss.Statistics;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System;
using Kiss.UI.Albums;
using Collection = Kiss.Albums.Collection;

namespace Kiss.UI
{
    public class AlbumsPopup : IHeaderPopup
    {
        [SerializeField] private RemoteRawImage _stickerImage;        
        [SerializeField] private Text _description;        
        [SerializeField] private Button _inAlbumsBtn;

        /// <summary>
        /// Handle to the running timer, so a repeated Show can stop just that coroutine before
        /// starting a new one.
        /// </summary>
        private Coroutine _timerCoroutine;

        public void Show(AlbumStickerReceived receivedStickerData, float time)
        {
            visible = true;
                        
            _stickerImage.Load(SingletonMonoBehaviour<GameConfig>.instance.albums.GetStickerIconURL(receivedStickerData.stickerId, true));

            string stickerName = GetStickerName(receivedStickerData.stickerId);

            _description.text = LocalizationData.instance.GetString("you_got_sticker_first_time", "You got a sticker {name}")
                .Replace("{name}", stickerName);

            // This handle is null on the first Show, which skips the stop.
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
            }
            _timerCoroutine = StartCoroutine(TimerLoop(time));

            Statistic.Send(LogKeys.albumsFirstStickerPopupShown);
        }

        public void OnInAlbumBtnPressed()
        {
            // Packs the async album-screen opener together with its "from_first_popup" argument
            // into a task that the loading screen runs.
            FunctionalTaskWithParameter<string> task = new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<AlbumScreen>, "from_first_popup");
            // The second argument is true only when AlbumScreen is not already cached in the
            // UIManager.
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<AlbumScreen>(), false);

            visible = false;
        }

        public void OnClosePressed()
        {
            StopAllCoroutines();
            visible = false;
        }

        private IEnumerator TimerLoop(float time)
        {
            float step = 0.2f;
            while (time > 0)
            {
                time -= step;
                yield return new WaitForSeconds(step);
            }
            visible = false;
        }

        /// <summary>
        /// Linear search over every sticker in every collection; the first sticker with a matching
        /// id wins. An id that matches no sticker yields an empty string, so the {name} placeholder
        /// is simply removed.
        /// </summary>
        private string GetStickerName(int stickerId)
        {
            foreach(Collection collection in SingletonMonoBehaviour<GameConfig>.instance.albums.collections)
            {
                foreach(Sticker sticker in collection.stickers)
                {
                    if(sticker.id == stickerId)
                    {
                        // A null name is turned into an empty string, so the caller's Replace
                        // always receives a string.
                        return String.IsNullOrEmpty(sticker.name) ? string.Empty : sticker.name;
                    }
                }
            }

            return string.Empty;
        }
    }
}
