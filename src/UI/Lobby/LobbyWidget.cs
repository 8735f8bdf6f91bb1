/*
 * Holds shared pieces for lobby widgets: a serializable pair that maps a widget type to its
 * prefab, and a base component with background, title, timer and outline references. The base
 * component also keeps one replaceable timer-end callback and raises onButtonPress when OnPress is
 * called.
 */
using System;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Lobby
{
    [Serializable]
    public class LobbyWidgetTypeInfo
    {
        public LobbyWidget.Type type;
        public LobbyWidget prefab;
    }

    public class LobbyWidget : ValidateMonoBehaviour
    {
        [SerializeField] protected ImageEx _back;
        [SerializeField] protected Text _titleText;
        [SerializeField] protected Timer _timer;
        [SerializeField] protected Outline _titleOutline;

        protected Type _type;
        /// <summary>
        /// The callback most recently attached through onTimerEnd, kept so the next assignment can
        /// detach it.
        /// </summary>
        protected Action _lastTimerAction;

        public Type type { get { return _type; } }

        public Action onTimerEnd
        {
            set
            {
                // Each assignment removes the previous callback before adding the new one, so this
                // property keeps at most one callback on the timer. Assigning null only detaches;
                // removing an already detached delegate again has no effect.
                if (_lastTimerAction != null)
                {
                    _timer.onTimerEnded -= _lastTimerAction;
                }

                if (value != null)
                {
                    _timer.onTimerEnded += value;
                    _lastTimerAction = value;
                }
            }
        }

        public event Action onButtonPress;

        public virtual void OnPress()
        {
            if (onButtonPress != null)
            {
                onButtonPress();
            }
        }

        /// <summary>
        /// Drops every subscriber at once, which only code inside the class can do with a
        /// field-like event.
        /// </summary>
        public virtual void ResetOnPress()
        {
            onButtonPress = null;
        }

        public enum Type
        {
            League,
            ClubLeague,
            CollectionSale,
            Contest
        }
    }
}
