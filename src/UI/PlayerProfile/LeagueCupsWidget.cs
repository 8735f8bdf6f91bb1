/*
 * Shows a player's league cups in a grid that starts collapsed to one row and can be expanded to
 * show every row. SetData rebuilds the cup views, works out column and row counts from the grid's
 * width and cell size, and stores the closed and opened heights. It then lays out the grid once
 * and leaves the layout group disabled. The expand button only flips a target height, and Update
 * eases a 0 to 1 coefficient toward it each frame, driving the LayoutElement height and the
 * button's rotation. Awake must run before SetData, because SetDefaults writes to the
 * LayoutElement that Awake fetches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI.PlayerProfile
{
    public class LeagueCupsWidget : MonoBehaviour
    {
        [SerializeField]
        private float _expandTime = .5f;
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private GridLayoutGroup _cupsGroup;
        [SerializeField]
        private LeagueCupView _leagueCupViewPrefab;
        [SerializeField]
        private AnimationCurve _expandGridEaseFunc;
        [SerializeField]
        private RectTransform _expandButtonTransform;
        [SerializeField]
        private ChangeHeightEvent _changeHeightEvent = new ChangeHeightEvent();

        public ChangeHeightEvent changeHeightEvent { get { return _changeHeightEvent; } set { _changeHeightEvent = value; } }

        private LayoutElement _gridLayoutElement;
        /// <summary>
        /// Target height chosen by the expand button; UpdateExpandState compares it with the opened
        /// height to decide which way to animate.
        /// </summary>
        private float _currentPrefferedHeight = -1;
        private float _closedGridPrefferedHeight = 0;
        private float _openedGridPrefferedHeight = 0;
        private bool _cupsGroupExpanded = false;
        /// <summary>
        /// Animation progress, where 0 is fully closed and 1 fully open; the ease curve maps it to
        /// the blend used for both height and rotation.
        /// </summary>
        private float _expandGroupCoef = 0;
        private Quaternion _zeroQuaternion;
        private Quaternion _upsideDownQuaternion;

        public void SetData(List<LeagueCupViewData> cupsData, bool isMyProfile)
        {
            ClearCurrentCups();
            //set text
            _titleText.text = isMyProfile ? LocalizationData.instance.GetString("you_wons", "Your wins ") : LocalizationData.instance.GetString("player_wons", "Player wins ");
            //calc grid size
            RectTransform groupRectTransform = _cupsGroup.transform as RectTransform;
            // Columns that fit in the inner width, e.g. width 500, padding 10 and 10, cell width
            // 120: (500 - 20) / 120 = 4.
            int constraintCount = Mathf.FloorToInt((groupRectTransform.rect.width - _cupsGroup.padding.left
                - _cupsGroup.padding.right) / _cupsGroup.cellSize.x);
            _cupsGroup.constraintCount = constraintCount;
            _cupsGroup.enabled = true;
            //instantiate cups views
            foreach (LeagueCupViewData cupData in cupsData)
            {
                GameObject lcvGo = Instantiate(_leagueCupViewPrefab.gameObject, _cupsGroup.transform);
                LeagueCupView lcv = lcvGo.GetComponent<LeagueCupView>();
                lcv.SetData(cupData);
            }
            //calculate and set heights
            int rowsCount = Mathf.CeilToInt((float)_cupsGroup.transform.childCount / (float)_cupsGroup.constraintCount);
            // The closed height shows exactly one row; neither height includes padding.top.
            _closedGridPrefferedHeight = 1 * _cupsGroup.cellSize.y + _cupsGroup.padding.bottom; //1 row for closed state
            _openedGridPrefferedHeight = rowsCount * _cupsGroup.cellSize.y + _cupsGroup.padding.bottom;
            //update layout
            LayoutRebuilder.ForceRebuildLayoutImmediate(_cupsGroup.transform as RectTransform);
            // Disabling the group after the forced rebuild keeps the cups at the positions just
            // computed while the LayoutElement height is animated.
            _cupsGroup.enabled = false;
            //set deafult state
            SetDefaults();
        }

        private void SetDefaults()
        {
            _gridLayoutElement.preferredHeight = _closedGridPrefferedHeight;
            _expandButtonTransform.rotation = _zeroQuaternion;
            _cupsGroupExpanded = false;
            _expandGroupCoef = 0;
            _currentPrefferedHeight = _closedGridPrefferedHeight;
            // Listeners are told about the height change so the surrounding layout can update.
            changeHeightEvent.Invoke();
        }

        public void OnExpandCupsButtonPressed()
        {
            // Only picks the target; the animation itself runs each frame in Update.
            _currentPrefferedHeight = _cupsGroupExpanded ? _closedGridPrefferedHeight : _openedGridPrefferedHeight;
            _cupsGroupExpanded = !_cupsGroupExpanded;
        }

        #region MonoBahaviour
        private void Awake()
        {
            _gridLayoutElement = _cupsGroup.gameObject.GetComponent<LayoutElement>();
            _zeroQuaternion = Quaternion.identity;
            _upsideDownQuaternion = Quaternion.AngleAxis(180f, Vector3.forward);
        }

        void Update()
        {
            UpdateExpandState();
        }

        private void UpdateExpandState()
        {
            bool updated = false;
            if (_currentPrefferedHeight.Equals(_openedGridPrefferedHeight))
            {
                if (_expandGroupCoef < 1f)
                {
                    // The step per frame is deltaTime / _expandTime, so with 0.5 s at 60 fps about
                    // 0.033 per frame, roughly 30 frames from closed to open.
                    _expandGroupCoef = Mathf.Clamp01(_expandGroupCoef + (1f / _expandTime) * Time.deltaTime);
                    updated = true;
                }
            }
            else if (_expandGroupCoef > float.Epsilon)
            {
                // Runs whenever the target is not the opened height, so closing eases the
                // coefficient back toward 0.
                _expandGroupCoef = Mathf.Clamp01(_expandGroupCoef - (1f / _expandTime) * Time.deltaTime);
                updated = true;
            }
            // Only frames where the coefficient moved write the height and rotation and fire
            // changeHeightEvent.
            if (updated)
            {
                float k = _expandGridEaseFunc.Evaluate(_expandGroupCoef);
                _gridLayoutElement.preferredHeight = Mathf.Lerp(_closedGridPrefferedHeight, _openedGridPrefferedHeight, k);
                _expandButtonTransform.rotation = Quaternion.Lerp(_zeroQuaternion, _upsideDownQuaternion, k);
                changeHeightEvent.Invoke();
            }
        }
        #endregion

        private void ClearCurrentCups()
        {
            // The increment clause leaves i at 0, so each pass takes the first child; detaching it
            // shrinks childCount, which ends the loop once the grid is empty.
            for (int i = 0; i < _cupsGroup.transform.childCount; i--, i++)
            {
                Transform child = _cupsGroup.transform.GetChild(i);
                // Detaching first matters because Destroy is deferred to the end of the frame, and
                // SetData counts children right after this call.
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        #region ChangeHeightEvent
        /// <summary>
        /// Parameterless UnityEvent subclass, marked serializable so listeners can be assigned in
        /// the Inspector.
        /// </summary>
        [System.Serializable]
        public class ChangeHeightEvent : UnityEvent
        {

        }
        #endregion
    }
}
