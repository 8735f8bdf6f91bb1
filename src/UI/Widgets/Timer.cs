/*
 * Countdown label. Setting endTime starts it, Update refreshes the text every frame, and
 * onTimerEnded is raised once when the local clock reaches the end.
 */
using System;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class Timer : MonoBehaviour
	{
		public delegate string ConvertTime(TimeSpan time);

		[SerializeField]
		private Text _text;

		public event Action onTimerEnded;

		public ConvertTime onTimeConvert;

		private DateTime _endTime;

		public DateTime endTime
		{
			get { return _endTime; }
			set
			{
				_endTime = value;
				StartTimer();
			}
		}

		public bool InProgress { get; private set; }

		public void Show(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public void StartTimer()
		{
			InProgress = true;
			UpdateText();
		}

		private void Update()
		{
			if (!InProgress)
			{
				return;
			}
			UpdateText();
			// The comparison uses DateTime.Now, so endTime must be local time. While the object is
			// inactive Update does not run, and the end event waits until it is active again.
			if (DateTime.Now >= _endTime)
			{
				InProgress = false;
				if (onTimerEnded != null)
				{
					onTimerEnded();
				}
			}
		}

		private void UpdateText()
		{
			TimeSpan left = _endTime - DateTime.Now;
			// A past end time shows zero rather than a negative span.
			if (left < TimeSpan.Zero)
			{
				left = TimeSpan.Zero;
			}
			_text.text = onTimeConvert != null ? onTimeConvert(left) : left.FormatTimeLeft();
		}
	}
}
