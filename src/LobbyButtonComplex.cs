/*
 * Sets up a lobby button with an icon, an optional countdown and a "new" sticker, and forwards
 * clicks through onButtonClick. Each Initialize overload sets a different mix of these parts. Each
 * then replaces all earlier click listeners with a single one, so calling Initialize again never
 * stacks handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.ActionLeague;
using Kiss.Utils;

[RequireComponent(typeof(Button))]
public class LobbyButtonComplex : ValidateMonoBehaviour
{
	[Header("Components")]
	[SerializeField]
	private Button _button;
	[SerializeField]
	private ImageEx _icon;
	[SerializeField]
	private Text _timer;
	[SerializeField]
	private GameObject _newSticker;
	[SerializeField]
	private GameObject _timerContainer;

	public event Action onButtonClick;

	public void Initialize(Sprite sprite)
	{
		UpdateIcon(sprite);
		SetTimerVisiblity(false);
		SetStickerVisiblity(true);

		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(() => onButtonClick.Dispatch());
	}

	internal void Initialize(TimeSpan timeLeft)
	{
		// A zero or negative span keeps the old timer text. This overload also leaves timer and
		// sticker visibility as they were.
		if (timeLeft.TotalSeconds > 0) {
			UpdateTimer(timeLeft);
		}

		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(() => onButtonClick.Dispatch());
	}

	public void Initialize(Sprite sprite, ActionLeagueData actionState)
	{
		// The countdown is shown only when the player has a role in this action league.
		if (actionState.isIHaveRole) {
			SetTimerVisiblity(true);
			UpdateTimer(actionState.timeLeft);
		} else {
			SetTimerVisiblity(false);
		}
		UpdateIcon(sprite);
		SetStickerVisiblity(false);

		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(() => onButtonClick.Dispatch());
	}

	private void UpdateTimer(TimeSpan endTime)
	{
		_timer.text = endTime.FormatTimeLeft(2);
	}

	private void UpdateIcon(Sprite sprite)
	{
		_icon.sprite = sprite;
	}

	private void SetTimerVisiblity(bool value)
	{
		_timerContainer.SetActive(value);
	}

	private void SetStickerVisiblity(bool value)
	{
		_newSticker.SetActive(value);
	}
}
