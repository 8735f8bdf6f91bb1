/*
 * A single offer entry. Show activates it, sets its countdown's end and subscribes Hide to the
 * countdown's end, so the entry disappears when the sale expires. Hide unsubscribes and
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Config;
using System;
using Mellemex.Utils;
using Kiss.Network.Events;

namespace Kiss.UI.Dialogs
{
    public class SaleOfferItem : MonoBehaviour
    {
        [SerializeField]
        Timer _timer;
        public Button button;

        public void Show(DateTime endTime)
        {
            gameObject.SetActive(true);
            _timer.endTime = endTime;
            // Paired with the removal in Hide. The offers view calls Hide on every item before
            // showing any.
            _timer.onTimerEnded += Hide;
        }

        public void Hide()
        {
            _timer.onTimerEnded -= Hide;
            gameObject.SetActive(false);
        }
    }
}
