/*
 * Holds inspector-set references for one slide in the lobby sale slider and exposes them
 * read-only. saleType is written by SaleSlidesScroll.Initialize and later used to find the offers
 * slide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Lobby
{
    public class SaleSlidesItem : MonoBehaviour
    {
        public string saleType;
        [SerializeField] private RemoteRawImage _remoteRawImage;
        [SerializeField] private Button _button;
        [SerializeField] private Text _title;
        [SerializeField] private Timer _timer;

        public RemoteRawImage remoteRawImage
        {
            get { return _remoteRawImage; }
        }

        public Button button
        {
            get { return _button; }
        }

        public Text title
        {
            get { return _title; }
        }

        public Timer timer
        {
            get { return _timer; }
        }
    }
}
