/*
 * Lobby button whose write-only properties pass values to its counter, timer and optional sticker.
 * GetTimer exposes the timer for direct use. Setting showTimer calls Show on the timer rather than
 * toggling a game object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Kiss.UI.Lobby
{
	[RequireComponent(typeof(Button))]
	public class LobbyButton : MonoBehaviour
	{
		[SerializeField]
		protected ImageEx _icon;
		[SerializeField]
		private Counter _counter;
		[SerializeField]
		private Timer _timer;
		[SerializeField]
		private GameObject _sticker;

		#region Properties
		public int count
		{
			set
			{
				UpdateCount(value);
			}
		}

		public DateTime endTime
		{
			set
			{
				UpdateTimer(value);
			}
		}

		public bool showTimer
		{
			set
			{
				TimerVisible(value);
			}
		}
		public bool showSticker
		{
			set
			{
				StickerVisible(value);
			}
		}
		#endregion

		public Timer GetTimer()
		{
			return _timer;
		}

		private void TimerVisible(bool value)
		{
			_timer.Show(value);
		}

		private void StickerVisible(bool value)
		{
			// A button with no sticker assigned simply ignores showSticker.
			if (_sticker != null) {
				_sticker.SetActive(value);
			}
		}

		private void UpdateTimer(DateTime endTime)
		{
			_timer.endTime = endTime;
		}

		private void UpdateCount(int count)
		{
			_counter.count = count;
		}
	}
}
