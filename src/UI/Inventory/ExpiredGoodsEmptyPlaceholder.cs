/*
 * Placeholder MonoBehaviour with a settable label whose button handler raises onPlaceholderPressed
 * when anyone has subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Inventory {
  public class ExpiredGoodsEmptyPlaceholder : MonoBehaviour {
    [SerializeField]
    private Text _text;

    public event Action onPlaceholderPressed;

    public void SetText(string text) {
      _text.text = text;
    }

    public void onButtonPressed() {
      if (onPlaceholderPressed != null) {
        onPlaceholderPressed();
      }
    }
  }
}
