/*
 * Album sale view that exposes its Timer so the model can subscribe to the countdown end, sets the
 * timer's end time, and on the album button asks the model to open the album and then hides.
 */
using System;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    public class SaleAlbumTemporaryDialogView : AnimatedAppearDialogView<SaleAlbumTemporaryDialog>
    {
        [SerializeField] private Timer _timer;

        public Timer timer
        {
            get { return _timer; }
        }

        public void Initialize(DateTime timeEnd)
        {
            _timer.endTime = timeEnd;
        }

        public void OnGoToAlbumPressed()
        {
            _model.GoToAlbum();
            Hide();
        }
    }
}
