/*
 * Base for a text that shows a long value read from a source and formatted by _valueFormat.
 * Subclasses supply GetValue and the subscriptions, and call OnValueChanged when the source
 * changes. A caller that changes the shown value itself first calls WillManuallyChangeValue, which
 * holds off source reads. Each assignment to value then starts a wait of
 * _updateDelayAfterManualChanging seconds, after which Update reloads from the source. Source
 * changes during that wait only restart it.
 */
using UnityEngine;
using Mellemex.Utils;
using Kiss.Utils;
using UnityEngine.UI;

namespace Kiss.UI
{
    public abstract class ValuePanel : ValidateMonoBehaviour
    {
        public enum ValueFormat
        {
            Default,
            Short,
            RoundShort,
            Percent
        }

        [SerializeField]
        protected Text _valueText;
        [SerializeField]
        protected ValueFormat _valueFormat;

        private long _value;
        /// <summary>
        /// True while an outside caller is about to set value itself; Update does not count down
        /// while it is set.
        /// </summary>
        private bool _willManuallyChanged;

        private float _timeFromLastUpdate;
        /// <summary>
        /// True while a reload from the source is pending after an assignment.
        /// </summary>
        private bool _waitForUpdate;

        protected abstract long GetValue();
        protected abstract void SubscribeToValueUpdates();
        protected abstract void UnsubscribeFromValueUpdates();

        [SerializeField]
        protected float _updateDelayAfterManualChanging = 2;

        public long value
        {
            get { return _value; }
            set
            {
                _value = value;

                // Every assignment restarts the wait; UpdateValue clears _waitForUpdate right
                // after its own assignment.
                _timeFromLastUpdate = 0;
                _waitForUpdate = true;
                _willManuallyChanged = false;

                var str = string.Empty;
                switch (_valueFormat)
                {
                    case ValueFormat.Default:
                        str = _value.ToString();
                        break;
                    case ValueFormat.Short:
                        // The short formats cast to ulong, so they expect a non-negative value.
                        str = ((ulong) _value).ToStringShort();
                        break;
                    case ValueFormat.RoundShort:
                        str = ((ulong) _value).ToStringRoundShort();
                        break;
                    case ValueFormat.Percent:
                        str = _value + "%";
                        break;
                }
                if (_valueText != null)
                    _valueText.text = str;
            }
        }

        public virtual void UpdateValue()
        {
            // The setter clears the manual flag, so it is saved and restored to keep a source read
            // from cancelling a pending manual change.
            bool willManuallyChanged = _willManuallyChanged;
            value = GetValue();
            _waitForUpdate = false;
            _willManuallyChanged = willManuallyChanged;
        }

        public void WillManuallyChangeValue()
        {
            _willManuallyChanged = true;
            _waitForUpdate = true;
            _timeFromLastUpdate = 0;
            OnWillManuallyChanged();
        }

        public void CancelManualChanging()
        {
            _willManuallyChanged = false;
        }

        protected virtual void OnEnable()
        {
            SubscribeToValueUpdates();
            // Reads the current value at once, so the text is correct before any change event
            // arrives.
            UpdateValue();
        }

        protected void OnDisable()
        {
            UnsubscribeFromValueUpdates();
        }

        protected void OnDestroy()
        {
            UnsubscribeFromValueUpdates();
        }

        protected void Update()
        {
            if (_waitForUpdate && !_willManuallyChanged)
            {
                _timeFromLastUpdate += Time.deltaTime;
                // With the default of 2, the reload happens on the first frame more than 2 seconds
                // after the last assignment or source change.
                if (_timeFromLastUpdate > _updateDelayAfterManualChanging)
                {
                    UpdateValue();
                    OnValueUpdatedFromSource();
                }
            }
        }

        protected void OnValueChanged()
        {
            // During the wait, a source change restarts the countdown and does not overwrite a
            // value that is being shown manually.
            if (_waitForUpdate)
            {
                _timeFromLastUpdate = 0;
            }
            else
            {
                UpdateValue();
            }
        }

        protected virtual void OnWillManuallyChanged() { }
        protected virtual void OnCancelledManuallyChange() { }
        protected virtual void OnValueUpdatedFromSource() { }
    }
}
