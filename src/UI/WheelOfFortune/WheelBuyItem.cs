/*
 * One purchase option for wheel spins: Initialize stores and displays the amount and the cost, and
 * a press passes both, with the wheel icon's RectTransform, to the owner's callback.
 */
using Kiss.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.WheelOfFortune
{
  public class WheelBuyItem : ValidateMonoBehaviour
  {
    [SerializeField]
    private Text _amountText;
    [SerializeField]
    private Text _costText;
    [SerializeField]
    private ImageEx _wheelIcon;
    private int _cost;
    private int _amount;
    private Action<int, int, RectTransform> _onPressed;

    public void Initialize(int amount, int cost, Action<int, int, RectTransform> onPressed)
    {
      this._onPressed = onPressed;
      this._amount = amount;
      this._cost = cost;
      this._amountText.text = amount.ToString();
      this._costText.text = cost.ToString();
    }

    /// <summary>
    /// Initialize must run first, or the callback is null.
    /// </summary>
    public void OnPressed() => this._onPressed(this._amount, this._cost, this._wheelIcon.rectTransform);
  }
}
