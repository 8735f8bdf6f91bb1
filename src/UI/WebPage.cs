/*
 * Shows a URL in a web view created from a prefab and placed over a given RectTransform, and
 * activates this object while the view is open. Both the back button and the view's own close
 * request deactivate the object.
 */
using UnityEngine;
using Mellemex.Utils;
using Kiss.Utils;

namespace Kiss.UI
{
    public class WebPage : ValidateMonoBehaviour
    {
        [SerializeField]
        private UniWebView _webViewPrefab;
        [SerializeField]
        private RectTransform _webViewRect;

        private UniWebView _webView;

        public void Show(string url)
        {
            gameObject.SetActive(true);

            // Each Show call creates a new web view instance.
            _webView = Instantiate(_webViewPrefab.gameObject).GetComponent<UniWebView>();

            _webView.ReferenceRectTransform = _webViewRect;
            _webView.SetShowSpinnerWhileLoading(true);

            _webView.Show();
            _webView.Load(url);

            _webView.OnShouldClose += OnClose;
        }

        public void OnBackPressed()
        {
            if (_webView != null)
            {
                _webView.Hide();
            }

            gameObject.SetActive(false);
        }

        private bool OnClose(UniWebView view)
        {
            gameObject.SetActive(false);

            // Returning true lets the web view go ahead and close.
            return true;
        }
    }
}
