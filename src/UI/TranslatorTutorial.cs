/*
 * Lifts a given message object above other UI by adding a Canvas that overrides sorting on the
 * "TranslatorTutorial" layer. Hide removes that canvas, calls the stored close callback and then
 * destroys this tutorial's own object.
 */
using System;
using UnityEngine;

namespace Kiss.UI
{
    public class TranslatorTutorial : MonoBehaviour
    {
        private Canvas _messageCanvas;
        private Action _onTutorClose;
        
        public void Show(GameObject messageObj, Action onTutorClose)
        {
            _onTutorClose = onTutorClose;
            _messageCanvas = messageObj.AddComponent<Canvas>();
            _messageCanvas.overrideSorting = true;
            _messageCanvas.sortingLayerName = "TranslatorTutorial";
            _messageCanvas.sortingOrder = 1;
        }
        
        public void Hide()
        {
            if (_messageCanvas != null)
            {
                Destroy(_messageCanvas);
            }

            if (_onTutorClose != null)
                _onTutorClose();

            Destroy(gameObject);
        }
    }
}
