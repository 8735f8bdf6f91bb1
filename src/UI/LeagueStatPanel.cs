/*
 * Shows the player's tour points in a timed value panel, with an optional shine made of particles
 * and an animator flag. Points come from the PlayerStats profile; with no profile the value is 0
 * and nothing is subscribed. A manual change stops tour-point events and raises the canvas to the
 * Popups layer. PullBack restores the layer saved in Awake, cancels the manual change and
 * subscribes again. currentVisible tracks the most recently enabled instance.
 */
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI
{
    public class LeagueStatPanel : ValuePanelWithTimer
    {
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private ParticleSystem particleSystem;

        private bool _shining;

        public bool shining
        {
            get => _shining;
            set
            {
                // Toggles the particle object and sets the animator's Shining bool together, so
                // both effects match the stored flag.
                _shining = value;
                particleSystem.gameObject.SetActive(_shining);
                animator.SetBool("Shining", _shining);
            }
        }

        private string _sortingLayerName;

        /// <summary>
        /// Set by an explicit BringToFront; while true, source updates and cancels do not pull the
        /// panel back.
        /// </summary>
        private bool _bringtToFrontManually;

        public static LeagueStatPanel currentVisible { get; private set; }

        public void BringToFront()
        {
            UIManager.instance.BringUIToTop(this.gameObject, true, false);
            _canvas.sortingLayerName = "Popups";
            _bringtToFrontManually = true;
        }

        public void PullBack()
        {
            UIManager.instance.PullUIBack(this.gameObject);
            _canvas.sortingLayerName = _sortingLayerName;
            _bringtToFrontManually = false;
            CancelManualChanging();
            // Restores the tour-point subscription removed in OnWillManuallyChanged.
            SubscribeToValueUpdates();
        }

        protected override void Awake()
        {
            base.Awake();
            _canvas = GetComponent<Canvas>();
            _sortingLayerName = _canvas.sortingLayerName;
        }

        private void OnEnable()
        {
            base.OnEnable();
            currentVisible = this;
        }

        private void OnDisable()
        {
            base.OnDisable();
            // Cleared only if still pointing here, so a newer enabled instance keeps the
            // reference.
            if (currentVisible == this)
            {
                currentVisible = null;
            }
        }

        /// <summary>
        /// Adapts the points event, which carries a value, to the parameterless base UpdateValue.
        /// </summary>
        private void UpdateValue(ulong value)
        {
            UpdateValue();
        }

        protected override long GetValue()
        {
            // Without a profile the panel shows 0.
            if (PlayerStats.readOnly.profile != null)
            {
                return (long)PlayerStats.readOnly.profile.tourPoints;
            }
            else
            {
                return 0;
            }
        }

        protected override void SubscribeToValueUpdates()
        {
            if (PlayerStats.readOnly.profile != null)
            {
                // Removing first keeps one handler when this runs again from PullBack.
                PlayerStats.readOnly.profile.onTourPointsChanged -= UpdateValue;
                PlayerStats.readOnly.profile.onTourPointsChanged += UpdateValue;
            }
        }

        protected override void UnsubscribeFromValueUpdates()
        {
            if (PlayerStats.readOnly.profile != null)
            {
                PlayerStats.readOnly.profile.onTourPointsChanged -= UpdateValue;
            }
        }

        protected override void OnWillManuallyChanged()
        {
            // Keeps the explicit-raise flag as it was: BringToFront sets it, and it is cleared
            // again if it was clear before.
            bool _isBringToFrontManual = !this._bringtToFrontManually;
            UnsubscribeFromValueUpdates();
            BringToFront();
            if (_isBringToFrontManual)
            {
                _bringtToFrontManually = false;
            }
        }

        protected override void OnValueUpdatedFromSource()
        {
            if (_bringtToFrontManually == false)
            {
                PullBack();
            }
        }

        protected override void OnCancelledManuallyChange()
        {
            if (_bringtToFrontManually == false)
            {
                PullBack();
            }
        }
    }
}
