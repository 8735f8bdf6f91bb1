/*
 * Abstract value panel extended with a countdown timer, a remote left image, an optional info line
 * and a grayscale look when disabled. Awake stores the canvas's original sorting order. A manual
 * value change raises the panel to a configured front order, and an update from its source
 * restores the stored order. After the first UpdateValue following each enable, later updates play
 * the right image's flying-items animation when one is attached.
 */
using System;
using Kiss.UI.Effects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kiss.UI
{
    [RequireComponent(typeof(Canvas))]
    public abstract class ValuePanelWithTimer : ValuePanel
    {
        [SerializeField] protected RemoteRawImage _leftImage;
        [SerializeField] private Material _grayscaleMaterial;
        [SerializeField] private ImageEx _rightImage;
        [SerializeField] private Timer _timerComponent;
        [SerializeField] private GameObject _additionalInfoContainer;
        [SerializeField] private Text _additionalInfoText;
        [SerializeField] private Color _normalTextColor;
        [SerializeField] private Color _disabledTextColor;
        /// <summary>
        /// Sorting order used while the panel is brought to front; PullBack returns to the order
        /// read in Awake.
        /// </summary>
        [SerializeField] private int _frontSortingOrder;

        private Type _type;
        private DateTime _endTime;
        private string _additionalInfo;
        private FlyingItemsTarget _flyeinFlyingItemsTarget;
        protected Canvas _canvas;
        private int _sortingOrder;
        /// <summary>
        /// Lets the first value update after each enable pass without animation, so the initial
        /// fill does not look like a gain.
        /// </summary>
        private bool _isFirstUpdate = true;

        public event Action onPressed;

        public void HideLeftImage(bool hidden)
        {
            _leftImage.gameObject.SetActive(!hidden);
        }

        public DateTime endTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                // Each assignment passes the new end time on to the timer component.
                StartTimer();
            }
        }

        public string additionalInfo
        {
            get { return _additionalInfo; }
            set
            {
                _additionalInfo = value;
                UpdateAdditionalInfo();
            }
        }

        public string leftImageUrl
        {
            set { _leftImage.Load(value); }
        }

        public void SetDisabled(bool disabled)
        {
            // Disabled panels get the disabled text color, a hidden timer and the grayscale
            // material on both images.
            _valueText.color = disabled ? _disabledTextColor : _normalTextColor;
            _timerComponent.Show(!disabled);

            // A null material sends the images back to the default UI material.
            _leftImage.rawImage.material = disabled ? _grayscaleMaterial : null;
            _rightImage.material = disabled ? _grayscaleMaterial : null;
        }

        public void BringToFront()
        {
            _canvas.sortingOrder = _frontSortingOrder;
        }

        public void PullBack()
        {
            _canvas.sortingOrder = _sortingOrder;
        }

        public override void UpdateValue()
        {
            base.UpdateValue();

            // The first update after enable only sets the value; later updates also animate.
            if (_isFirstUpdate)
            {
                _isFirstUpdate = false;
                return;
            }

            if (_flyeinFlyingItemsTarget != null)
            {
                _flyeinFlyingItemsTarget.Animate();
            }
        }

        protected virtual void Awake()
        {
            _canvas = GetComponent<Canvas>();
            // Read once in Awake, so sorting-order changes made later by other code are not what
            // PullBack restores.
            _sortingOrder = _canvas.sortingOrder;

            // The right image and its FlyingItemsTarget are optional; without them the animation
            // is skipped.
            if (_rightImage != null)
            {
                _flyeinFlyingItemsTarget = _rightImage.GetComponent<FlyingItemsTarget>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Reset on each enable, so returning to the screen skips the animation once again.
            _isFirstUpdate = true;
        }

        private void UpdateAdditionalInfo()
        {
            // The info container is hidden when the info is null or empty.
            _additionalInfoContainer.SetActive(!string.IsNullOrEmpty(_additionalInfo));
            _additionalInfoText.text = _additionalInfo;
        }

        public virtual void OnPressed()
        {
            if (onPressed != null)
            {
                onPressed();
            }
        }

        private void StartTimer()
        {
            _timerComponent.onTimerEnded += TimerEnded;
            _timerComponent.endTime = _endTime;
        }

        private void TimerEnded()
        {
            // Hides the timer display once the countdown reaches its end time.
            _timerComponent.Show(false);
        }

        /// <summary>
        /// A manual change brings the panel to front, above other UI, until
        /// OnValueUpdatedFromSource pulls it back.
        /// </summary>
        protected override void OnWillManuallyChanged()
        {
            BringToFront();
        }

        protected override void OnValueUpdatedFromSource()
        {
            PullBack();
        }
    }
}
