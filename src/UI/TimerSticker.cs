/*
 * Formats a Timer's remaining time and turns the background to the warning color once fewer than
 * timeToWarning seconds remain. It hooks the timer's onTimeConvert while enabled, so the same
 * formatting call also drives the color change.
 */
using System;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class TimerSticker : MonoBehaviour
    {
        [SerializeField]
        private Timer _timer;
        [SerializeField]
        private ImageEx _back;
        [SerializeField]
        private Color _defaultColor;
        [SerializeField]
        private Color _warningColor;

        private enum stikerStates
        {
            defaultState,
            warningState
        }

        public bool isShortTime;
        /// <summary>
        /// 10 * 60 = 600 seconds.
        /// </summary>
        public int timeToWarning = 10*60;

        private stikerStates _currentState;

        void Start()
        {
            _back.color = _defaultColor;
            _currentState = stikerStates.defaultState;
        }

        void OnEnable()
        {
            _timer.onTimeConvert += OnTimeConvert;
        }

        void OnDisable()
        {
            _timer.onTimeConvert -= OnTimeConvert;
        }

        string OnTimeConvert(TimeSpan timespan)
        {
            // The switch happens once; only Start sets the default color again.
            if (timespan.TotalSeconds < timeToWarning && _currentState != stikerStates.warningState)
            {
                _currentState = stikerStates.warningState;
                _back.color = _warningColor;
            }
            // isShortTime selects the shorter format.
            return isShortTime ? timespan.FormatShortTimeLeft() : timespan.FormatTimeLeft();
        }
    }
}
