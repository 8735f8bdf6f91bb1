/*
 * Draws a prize wheel as a ring mesh and animates it, either dragged by the pointer or spun to a
 * sector picked elsewhere. Regenerate builds one submesh and one reward piece per entry of
 * GameConfig.instance.wheelConfig. Update moves the wheel each frame according to a shared
 * SpinState and angular velocity. A drag that is released fast enough leaves the wheel coasting in
 * SpinWait. BeginSpinning starts the Spin coroutine, which ramps the speed up unless a drag
 * already did. Spin then waits until EndSpinning supplies the target sector, sets up a constant
 * deceleration that lands inside that sector, and raises onSpinningStopped after the stop and a
 * short pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using LocalizationData = Kiss.Utils.LocalizationData;

namespace Kiss.UI.WheelOfFortune
{
    public class WheelOfFortune : MonoBehaviour
    {
        /// <summary>
        /// Look of one sector; Regenerate cycles through the configured list, so a short list
        /// repeats around the wheel.
        /// </summary>
        [Serializable]
        public class SectorCfg
        {
            public Material material;
            public Color   textColor;
        }

        /// <summary>
        /// Sprites for one product type, one per build resolution name; Regenerate picks the one
        /// matching Kiss.Utils.Resolution.currentBuildInName.
        /// </summary>
        [Serializable]
        public class ProductImageCfg
        {
            public ProductType type;
            public Sprite hdpi, mdpi, xxhdpi;

        }

        /// <summary>
        /// Waiting and HandAccelerating let Update apply the pointer drag and velocity decay.
        /// Accelerating ramps up to Spinning. SpinWait keeps a released drag coasting at constant
        /// speed. Stopping plays the computed deceleration.
        /// </summary>
        private enum SpinState
        {
            Waiting,
            Accelerating,
            HandAccelerating,
            SpinWait,
            Spinning,
            Stopping
        }

        public event Action onSpinningStopped;
        public event Action onWheelRotated;

        /// <summary>
        /// Reward piece objects in sector order; Regenerate replaces the list each time it runs.
        /// </summary>
        private List<GameObject> _sector = new List<GameObject>();

        public List<GameObject> sector
        {
            get { return _sector; }
        }

        [SerializeField] private GameObject               _pieceRewardPrefab;
        [SerializeField] private Transform                _pieceRewardsContainer;
        /// <summary>
        /// Per-sector material and text colour; sector i uses entry i modulo the list size.
        /// </summary>
        [SerializeField] private List<WheelOfFortune.SectorCfg> _sectors;
        [SerializeField] private float                    _innerRadius;
        [SerializeField] private float                    _outerRadius;
        [SerializeField] private float                    _pieceSegmentsSizeCoef = 0.8f;
        [SerializeField] private int                      _pieceSegmentsCount = 20;
        [SerializeField] private int                      _pieceBorderSegmentsCount = 3;
        [SerializeField] private float                    _textureBorder = 3f;
        [SerializeField] private float                    _overlapTextureBorder = 1.2f;
        [SerializeField] private float                    _borderTexScale = 1.2f;
        [SerializeField] private float                    _spinBeginTime;
        /// <summary>
        /// Target speed in degrees per second for an automatic spin; it is also the reference speed
        /// when Spin counts the extra turns.
        /// </summary>
        [SerializeField] private float                    _spinAngVelocity;
        /// <summary>
        /// Extra full turns added to the stop when the wheel is moving at exactly _spinAngVelocity;
        /// other speeds scale this count proportionally.
        /// </summary>
        [SerializeField] private float                    _spinEndRotatesDefaultCount = 3f;
        [SerializeField] private float                    _minWheelSpeed = 180;
        [SerializeField] private float                    _maxWheelSpeed = 720;
        [SerializeField] private float                    _defaultDeceleration = 60;
        /// <summary>
        /// Largest world-space distance from the wheel centre at which a press can start a drag.
        /// </summary>
        [SerializeField] private float                    _maxTouchWheelDistance = 2.5f;
        [SerializeField] private List<ProductImageCfg>    _imagesCfg;

        private SpinState     _spinState = SpinState.Waiting;
        /// <summary>
        /// Created by BeginSpinning and continued by EndSpinning; Spin waits on it before it starts
        /// stopping.
        /// </summary>
        private WaitCallback      _resultWait;
        private float         _currentAngValocity = 0;
        private int           _targetSector = 0;
        private float         _stoppingBeginAngle = 0;
        private float         _stoppingEndAngle = 0;
        private float         _stoppingBeginVelocity = 0;
        private float         _stoppingAcceleration = 0;
        private float         _stoppingTime = 0;
        private float         _stoppingCurrentTime = 0;
        private float         _prevAngle;
        /// <summary>
        /// Absolute per-frame drag angles, newest first; only the first _angFramesBufferSize
        /// entries are read at release.
        /// </summary>
        private List<float>   _angByFrames = new List<float>();
        private const int     _angFramesBufferSize = 10;
        private bool          _mousePressedInWheel = false;
        /// <summary>
        /// Stays 2 until Regenerate sets it from the config, so sector maths before that divides
        /// the circle into two halves.
        /// </summary>
        private int           _sectorsCount = 2;

        private IInGameNotificationController _inGameNotificationController;
        
        /// <summary>
        /// A drag counts as not spinning. Velocity is zero during a drag, so Update's decay step
        /// drops the state back to Waiting.
        /// </summary>
        public bool isSpinning { get { return _spinState != SpinState.Waiting; } }

        public void Initialize(IInGameNotificationController inGameNotificationController)
        {
            _inGameNotificationController = inGameNotificationController;
        }

        /// <summary>
        /// EndSpinning continues the WaitCallback created here, so it must only be called after
        /// this method.
        /// </summary>
        public void BeginSpinning()
        {
            _resultWait = new WaitCallback();
            StartCoroutine(Spin());
        }

        public void EndSpinning(int targetSector)
        {
            _targetSector = targetSector;
            _resultWait.Continue();
        }

        /// <summary>
        /// Only the state is reset, not the velocity, so a coasting wheel falls back under the
        /// normal decay in Update.
        /// </summary>
        public void OnHaventSpins()
        {
            _inGameNotificationController.notificationCreator.CreateNotification(
            NotificationBuilder.CreateNotificationSetting().AddMessage(
                LocalizationData.instance.GetString("you_havent_spins", "You haven't spins!")).Build());
            _spinState = SpinState.Waiting;
        }

        IEnumerator Spin()
        {
            // A drag released in SpinWait, or still in progress, already gives the wheel speed, so
            // the automatic ramp-up is skipped.
            if (_spinState != SpinState.Accelerating && _spinState != SpinState.HandAccelerating && _spinState != SpinState.SpinWait)
            {
                _spinState = SpinState.Accelerating;
                // Update's ramp reaches _spinAngVelocity after _spinBeginTime seconds; the extra
                // half second keeps the wheel at full speed for a moment.
                yield return new WaitForSeconds(_spinBeginTime + 0.5f);
            }

            yield return _resultWait;

            _spinState = SpinState.Stopping;
            // localEulerAngles.z lies in [0, 360), so after negation and the wrap below the start
            // angle also lies in [0, 360).
            _stoppingBeginAngle = -transform.localEulerAngles.z;
            if (_stoppingBeginAngle < 0)
            {
                _stoppingBeginAngle += 360;
            }
            float sectorAngle = (float) 360 / _sectorsCount;
            // Aims at the middle of the target sector, shifted by 90 degrees, with a random offset
            // of up to a quarter sector either way. Example: 8 sectors give 45 degrees each;
            // target 2 gives -(90 + 22.5) + 90 = -22.5, plus an offset in [-11.25, 11.25].
            _stoppingEndAngle = -(sectorAngle * _targetSector + sectorAngle * 0.5f) + 90 + UnityEngine.Random.Range(-sectorAngle * 0.25f, sectorAngle * 0.25f);
            // Example: at exactly _spinAngVelocity with the default 3, the wheel makes 3 extra
            // full turns; at half that speed it makes round(1.5) = 2.
            int _spinRotatesCount = Mathf.RoundToInt(_currentAngValocity * _spinEndRotatesDefaultCount / _spinAngVelocity);
            float angleDiff = _stoppingEndAngle - _stoppingBeginAngle + 360 * _spinRotatesCount;
            // From v² = 2·a·d, this constant deceleration brings the current speed to zero after
            // exactly angleDiff degrees. Example: v = 360 and d = 1080 give a = -60 and a stopping
            // time of 6 s.
            _stoppingAcceleration = -(_currentAngValocity * _currentAngValocity) / (2 * angleDiff);
            _stoppingBeginVelocity = _currentAngValocity;
            _stoppingTime = Mathf.Abs(_currentAngValocity / _stoppingAcceleration);
            _stoppingCurrentTime = 0;
            // Zeroed so the constant-velocity step at the end of Update adds nothing while
            // Stopping sets the angle directly.
            _currentAngValocity = 0;

            // Update animates the stop during this wait, using the values set above.
            yield return new WaitForSeconds(_stoppingTime);

            // time that user can look to selected sector
            float animationBeforeFlying = 0.65f;
            yield return new WaitForSeconds(animationBeforeFlying);

            if (onSpinningStopped != null)
            {
                onSpinningStopped();
            }
        }

        /// <summary>
        /// The press is accepted only while idle or dragging, and only near the wheel. It clears
        /// the velocity and sample buffer so the new drag measures its own speed.
        /// </summary>
        public void OnWheelDown()
        {
            if (_spinState == SpinState.Waiting || _spinState == SpinState.HandAccelerating)
            {
                if (GetMouseDistanceFromWheel() < _maxTouchWheelDistance)
                {
                    _angByFrames.Clear();
                    _currentAngValocity = 0;
                    _prevAngle = GetMouseAngleFromWheel();
                    _spinState = SpinState.HandAccelerating;
                    _mousePressedInWheel = true;
                }
            }
        }

        /// <summary>
        /// Editor-only aid: draws a line from the centre toward the middle of the target sector at
        /// the outer radius.
        /// </summary>
        void OnDrawGizmos()
        {
            float sectorAngle = (float) 360 / _sectorsCount;
            Gizmos.DrawLine(this.transform.position, this.transform.position + Quaternion.Euler(0, 0, -_targetSector * sectorAngle - sectorAngle * 0.5f) * this.transform.right * _outerRadius);
        }

        void Update()
        {
            // Handles pointer drag and release, plus inertia decay, when no automatic spin is
            // running.
            if (_spinState == SpinState.Waiting || _spinState == SpinState.HandAccelerating)
            {
                if (Input.GetMouseButtonUp(0) && _mousePressedInWheel)
                {
                    _mousePressedInWheel = false;

                    // Compares the release position with the last drag frame. The sign of this
                    // delta gives the throw direction.
                    float diffAngle = GetMouseAngleFromWheel() - _prevAngle;

                    _angByFrames.Insert(0, Mathf.Abs(diffAngle));

                    int count = (_angByFrames.Count >= _angFramesBufferSize) ? _angFramesBufferSize : _angByFrames.Count;

                    // Averages up to the ten newest absolute deltas, so a short final jerk does
                    // not decide the throw alone.
                    float avgAngByFrame = _angByFrames.GetRange(0, count).Sum(x => x) / count;
                    // The clamp is only ±1 when the last delta is at least one degree; smaller
                    // deltas scale the speed down. Example: average 8, last delta 5 gives 8 * 30 =
                    // 240; a last delta of 0.5 gives 120.
                    _currentAngValocity = avgAngByFrame * 30 * Mathf.Clamp(diffAngle, -1, 1);

                    // Caps the speed at _maxWheelSpeed and keeps its sign.
                    if (Mathf.Abs(_currentAngValocity) > _maxWheelSpeed)
                    {
                        _currentAngValocity = _maxWheelSpeed * Mathf.Clamp(_currentAngValocity, -1, 1);
                    }

                    // A weak throw only shows a hint; the velocity then decays to zero below, and
                    // the state returns to Waiting.
                    if (Mathf.Abs(_currentAngValocity) < _minWheelSpeed)
                    {
                        _inGameNotificationController.notificationCreator.CreateNotification(
                            NotificationBuilder.CreateNotificationSetting().AddMessage(
                                LocalizationData.instance.GetString("make_powerfull_spin", "Turn more powerful!")).Build());
                    }
                    else
                    {
                        _inGameNotificationController.notificationBridge.ResetTextProcessor();
                        // SpinWait skips both the decay here and Spin's ramp-up, so the wheel
                        // coasts at the thrown speed until a spin stops it.
                        _spinState = SpinState.SpinWait;
                        if (onWheelRotated != null)
                        {
                            onWheelRotated();
                        }
                    }
                }
                else if (Input.GetMouseButton(0) && _mousePressedInWheel)
                {
                    // While held, the wheel follows the pointer's angle change frame by frame and
                    // records each change for the release average.
                    float angle = GetMouseAngleFromWheel();

                    float diffAngle = angle - _prevAngle;

                    _prevAngle = angle;

                    _angByFrames.Insert(0, Mathf.Abs(diffAngle));

                    this.transform.localEulerAngles += Vector3.back * diffAngle;
                }

                // Reduces the speed by _defaultDeceleration degrees per second and keeps its sign.
                // This runs on the release frame too, so SpinWait starts slightly below the thrown
                // speed.
                float wheelSpeedModule = Mathf.Abs(_currentAngValocity);
                wheelSpeedModule -= _defaultDeceleration * Time.deltaTime;
                if (wheelSpeedModule < 0)
                {
                    _currentAngValocity = 0;
                    _spinState = SpinState.Waiting;
                }
                else
                {
                    _currentAngValocity = wheelSpeedModule * Mathf.Clamp(_currentAngValocity, -1, 1);
                }
            }

            // Linear ramp: the speed rises by _spinAngVelocity / _spinBeginTime each second,
            // reaching full speed after _spinBeginTime seconds. It is then clamped exactly to full
            // speed and the state becomes Spinning.
            if (_spinState == SpinState.Accelerating && Mathf.Abs(_currentAngValocity) < _spinAngVelocity)
            {
                float currentAcceleration = _spinAngVelocity / _spinBeginTime;
                _currentAngValocity += currentAcceleration * Time.deltaTime;
                if (Mathf.Abs(_currentAngValocity) > _spinAngVelocity)
                {
                    _spinState = SpinState.Spinning;
                    _currentAngValocity = _spinAngVelocity * Mathf.Clamp(_currentAngValocity, -1, 1);
                }
            }

            if (_spinState == SpinState.Stopping && _stoppingCurrentTime < _stoppingTime)
            {
                _stoppingCurrentTime += Time.deltaTime;
                // On the final frame the time is clamped, so the wheel lands exactly on the
                // computed angle. The reward piece at the target index gets its "play" trigger if
                // it has an Animator.
                if (_stoppingCurrentTime >= _stoppingTime)
                {
                    _stoppingCurrentTime = _stoppingTime;
                    _spinState = SpinState.Waiting;
                    if (_targetSector >= 0 && _pieceRewardsContainer.childCount > _targetSector)
                    {
                        var piece = _pieceRewardsContainer.GetChild(_targetSector);
                        if (piece != null)
                        {
                            Animator animator = piece.GetComponent<Animator>();
                            if (animator != null)
                            {
                                animator.SetTrigger("play");
                            }
                        }
                    }
                }
                // s = s0 + v0·t + a·t²/2. At t = _stoppingTime this equals the begin angle plus
                // angleDiff, which is the end angle plus whole turns.
                float currentAngle = _stoppingBeginAngle + _stoppingBeginVelocity * _stoppingCurrentTime + _stoppingAcceleration * _stoppingCurrentTime * _stoppingCurrentTime / 2;
                transform.localEulerAngles = - Vector3.forward * currentAngle;
            }

            // Applies the constant velocity used by drag inertia, the ramp and coasting; during
            // Stopping the velocity is zero.
            transform.localEulerAngles -= Vector3.forward * (_currentAngValocity * Time.deltaTime);
        }

        /// <summary>
        /// Returns 0 to 180 degrees between the centre-to-pointer vector and straight down. The
        /// sign comes from the side of the screen's horizontal centre the pointer is on, not the
        /// wheel's: it is positive on the left half.
        /// </summary>
        private float GetMouseAngleFromWheel()
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 w2mouse = new Vector2(mousePos.x, mousePos.y) - new Vector2(transform.position.x, transform.position.y);
            float angle = Vector2.Angle(w2mouse, Vector2.down);
            angle *= Mathf.Clamp(Screen.width / 2 - Input.mousePosition.x, -1, 1);
            return angle;
        }

        /// <summary>
        /// Distance in the XY plane only; z is ignored after converting the pointer to world space.
        /// </summary>
        private float GetMouseDistanceFromWheel()
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float distance = Vector2.Distance(new Vector2(mousePos.x, mousePos.y), new Vector2(transform.position.x, transform.position.y));
            return distance;
        }

        /// <summary>
        /// Builds the ring mesh and places reward pieces from the current wheel config, reusing
        /// existing child objects before instantiating new ones.
        /// </summary>
        public void Regenerate()
        {
            var availiableProductsObjects = new List<GameObject>();

            _sector = new List<GameObject>();
            // Hides every existing piece first; the loop below reactivates one per sector in child
            // order, so unused extras stay hidden.
            foreach (Transform product in _pieceRewardsContainer)
            {
                product.gameObject.SetActive(false);
                availiableProductsObjects.Add(product.gameObject);
            }

            MeshFilter meshFilter = GetComponent<MeshFilter>();
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

            _sectorsCount = GameConfig.instance.wheelConfig.Count;

            // Each sector has border quads on both ends plus the middle quads, with four unshared
            // vertices per quad. With the defaults: (20 + 3 * 2) * 4 = 104 vertices per sector, so
            // 832 for 8 sectors.
            int meshVerticesCount = (_pieceSegmentsCount + _pieceBorderSegmentsCount * 2) * _sectorsCount * 4;

            Vector3[] vertices = new Vector3[meshVerticesCount];
            Vector2[] uv = new Vector2[meshVerticesCount];
            Material[] materials = new Material[_sectorsCount];

            float sectorAngle = (float)360 / _sectorsCount;

            // Converts the border arc length into degrees at each radius: arc / circumference *
            // 360. Example: border 3 at radius 10 gives about 17.2 degrees. The border therefore
            // has the same arc width on both edges.
            float innerBorderAngle = _textureBorder / (2 * Mathf.PI * _innerRadius) * 360;
            float outerBorderAngle = _textureBorder / (2 * Mathf.PI * _outerRadius) * 360;

            // Extends every sector past its nominal edges by this arc length, so neighbouring
            // sectors overlap.
            float smallInnerBorderAngle = _overlapTextureBorder / (2 * Mathf.PI * _innerRadius) * 360;
            float smallOuterBorderAngle = _overlapTextureBorder / (2 * Mathf.PI * _outerRadius) * 360;

            Mesh mesh = new Mesh();
            mesh.Clear();
            // Gives the mesh its full vertex count before SetIndices registers each submesh; the
            // real positions are assigned after the loop.
            mesh.vertices = vertices;
            mesh.subMeshCount = _sectorsCount;

            int vertexFlagId = 0;
            int sectorId = 0;
            foreach (var cfg in GameConfig.instance.wheelConfig)
            {
                int[] triangles = new int[(_pieceSegmentsCount + _pieceBorderSegmentsCount * 2) * 6];
                int triangleFlagId = 0;

                // Odd sectors sit at z = 1 and even ones at z = 0, so the overlapping borders of
                // neighbours lie at different depths.
                float zDepth = 1 * (sectorId % 2);

                // U-coordinate width of the border strip: border pixels / texture width / scale.
                // Example: 3 / 256 / 1.2 ≈ 0.0098.
                float borderTexEndPos = _textureBorder / _sectors[sectorId % _sectors.Count].material.mainTexture.width / _borderTexScale;

                // The sector spans from sectorWithBordersBegin to sectorWithBordersEnd on the
                // inner edge. The middle part starts and ends one inner border angle inside those
                // limits.
                float sectorBegin = sectorAngle * sectorId;
                float sectorWithBordersBegin = sectorBegin - smallInnerBorderAngle;
                float sectorMiddleBegin = sectorWithBordersBegin + innerBorderAngle;
                float sectorMiddleEnd = sectorBegin + sectorAngle + smallInnerBorderAngle - innerBorderAngle;
                float sectorWithBordersEnd = sectorMiddleEnd + innerBorderAngle;

                // Leading border quads map U from 0 to borderTexEndPos. Each quad is ordered
                // inner-start, outer-start, outer-end, inner-end, with V = 0 on the inner edge and
                // 1 on the outer edge.
                for (int currentBorderSegment = 0; currentBorderSegment < _pieceBorderSegmentsCount; currentBorderSegment++)
                {
                    float start = (float)currentBorderSegment / _pieceBorderSegmentsCount;
                    float end = (float)(currentBorderSegment + 1) / _pieceBorderSegmentsCount;

                    float startInnerAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorWithBordersBegin, sectorMiddleBegin, start);
                    float endInnerAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorWithBordersBegin, sectorMiddleBegin, end);

                    float startOuterAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorBegin - smallOuterBorderAngle, sectorBegin - smallOuterBorderAngle + outerBorderAngle, start);
                    float endOuterAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorBegin - smallOuterBorderAngle, sectorBegin - smallOuterBorderAngle + outerBorderAngle, end);

                    float startPos = start * borderTexEndPos;
                    float endPos = end * borderTexEndPos;

                    vertices[vertexFlagId] = new Vector3(Mathf.Cos(startInnerAngle) * _innerRadius, Mathf.Sin(startInnerAngle) * _innerRadius, zDepth);
                    vertices[vertexFlagId + 1] = new Vector3(Mathf.Cos(startOuterAngle) * _outerRadius, Mathf.Sin(startOuterAngle) * _outerRadius, zDepth);
                    vertices[vertexFlagId + 2] = new Vector3(Mathf.Cos(endOuterAngle) * _outerRadius, Mathf.Sin(endOuterAngle) * _outerRadius, zDepth);
                    vertices[vertexFlagId + 3] = new Vector3(Mathf.Cos(endInnerAngle) * _innerRadius, Mathf.Sin(endInnerAngle) * _innerRadius, zDepth);

                    uv[vertexFlagId] = new Vector2(startPos, 0);
                    uv[vertexFlagId + 1] = new Vector2(startPos, 1);
                    uv[vertexFlagId + 2] = new Vector2(endPos, 1);
                    uv[vertexFlagId + 3] = new Vector2(endPos, 0);

                    // Two triangles per quad, (0, 2, 1) and (0, 3, 2), share the same winding as
                    // the other loops.
                    triangles[triangleFlagId * 6] = vertexFlagId;
                    triangles[triangleFlagId * 6 + 1] = vertexFlagId + 2;
                    triangles[triangleFlagId * 6 + 2] = vertexFlagId + 1;
                    triangles[triangleFlagId * 6 + 3] = vertexFlagId;
                    triangles[triangleFlagId * 6 + 4] = vertexFlagId + 3;
                    triangles[triangleFlagId * 6 + 5] = vertexFlagId + 2;

                    ++triangleFlagId;
                    vertexFlagId += 4;
                }

                // Middle quads stretch the texture's centre, U from borderTexEndPos to 1 -
                // borderTexEndPos, across the rest of the sector.
                for (int currentSegment = 0; currentSegment < _pieceSegmentsCount; currentSegment++)
                {
                    float start = (float)currentSegment / _pieceSegmentsCount;
                    float end = (float)(currentSegment + 1) / _pieceSegmentsCount;

                    float startInnerAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorMiddleBegin, sectorMiddleEnd, start);
                    float endInnerAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorMiddleBegin, sectorMiddleEnd, end);

                    float startOuterAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorBegin - smallOuterBorderAngle + outerBorderAngle, sectorBegin + sectorAngle + smallOuterBorderAngle - outerBorderAngle, start);
                    float endOuterAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorBegin - smallOuterBorderAngle + outerBorderAngle, sectorBegin + sectorAngle + smallOuterBorderAngle - outerBorderAngle, end);

                    float startPos = borderTexEndPos + start * (1 - borderTexEndPos * 2);
                    float endPos = borderTexEndPos + end * (1 - borderTexEndPos * 2);

                    vertices[vertexFlagId] = new Vector3(Mathf.Cos(startInnerAngle) * _innerRadius, Mathf.Sin(startInnerAngle) * _innerRadius, zDepth);
                    vertices[vertexFlagId + 1] = new Vector3(Mathf.Cos(startOuterAngle) * _outerRadius, Mathf.Sin(startOuterAngle) * _outerRadius, zDepth);
                    vertices[vertexFlagId + 2] = new Vector3(Mathf.Cos(endOuterAngle) * _outerRadius, Mathf.Sin(endOuterAngle) * _outerRadius, zDepth);
                    vertices[vertexFlagId + 3] = new Vector3(Mathf.Cos(endInnerAngle) * _innerRadius, Mathf.Sin(endInnerAngle) * _innerRadius, zDepth);

                    uv[vertexFlagId] = new Vector2(startPos, 0);
                    uv[vertexFlagId + 1] = new Vector2(startPos, 1);
                    uv[vertexFlagId + 2] = new Vector2(endPos, 1);
                    uv[vertexFlagId + 3] = new Vector2(endPos, 0);

                    triangles[triangleFlagId * 6] = vertexFlagId;
                    triangles[triangleFlagId * 6 + 1] = vertexFlagId + 2;
                    triangles[triangleFlagId * 6 + 2] = vertexFlagId + 1;
                    triangles[triangleFlagId * 6 + 3] = vertexFlagId;
                    triangles[triangleFlagId * 6 + 4] = vertexFlagId + 3;
                    triangles[triangleFlagId * 6 + 5] = vertexFlagId + 2;

                    ++triangleFlagId;
                    vertexFlagId += 4;
                }

                // Trailing border quads map U from 1 - borderTexEndPos to 1, mirroring the leading
                // border.
                for (int currentBorderSegment = 0; currentBorderSegment < _pieceBorderSegmentsCount; currentBorderSegment++)
                {
                    float start = (float)currentBorderSegment / _pieceBorderSegmentsCount;
                    float end = (float)(currentBorderSegment + 1) / _pieceBorderSegmentsCount;

                    float startInnerAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorMiddleEnd, sectorWithBordersEnd, start);
                    float endInnerAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorMiddleEnd, sectorWithBordersEnd, end);

                    float startOuterAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorBegin + sectorAngle + smallOuterBorderAngle - outerBorderAngle, sectorBegin + sectorAngle + smallOuterBorderAngle, start);
                    float endOuterAngle = Mathf.Deg2Rad * Mathf.Lerp(sectorBegin + sectorAngle + smallOuterBorderAngle - outerBorderAngle, sectorBegin + sectorAngle + smallOuterBorderAngle, end);

                    float startPos = 1 - borderTexEndPos + start * borderTexEndPos;
                    float endPos = 1 - borderTexEndPos + end * borderTexEndPos;

                    vertices[vertexFlagId] = new Vector3(Mathf.Cos(startInnerAngle) * _innerRadius, Mathf.Sin(startInnerAngle) * _innerRadius, zDepth);
                    vertices[vertexFlagId + 1] = new Vector3(Mathf.Cos(startOuterAngle) * _outerRadius, Mathf.Sin(startOuterAngle) * _outerRadius, zDepth);
                    vertices[vertexFlagId + 2] = new Vector3(Mathf.Cos(endOuterAngle) * _outerRadius, Mathf.Sin(endOuterAngle) * _outerRadius, zDepth);
                    vertices[vertexFlagId + 3] = new Vector3(Mathf.Cos(endInnerAngle) * _innerRadius, Mathf.Sin(endInnerAngle) * _innerRadius, zDepth);

                    uv[vertexFlagId] = new Vector2(startPos, 0);
                    uv[vertexFlagId + 1] = new Vector2(startPos, 1);
                    uv[vertexFlagId + 2] = new Vector2(endPos, 1);
                    uv[vertexFlagId + 3] = new Vector2(endPos, 0);

                    triangles[triangleFlagId * 6] = vertexFlagId;
                    triangles[triangleFlagId * 6 + 1] = vertexFlagId + 2;
                    triangles[triangleFlagId * 6 + 2] = vertexFlagId + 1;
                    triangles[triangleFlagId * 6 + 3] = vertexFlagId;
                    triangles[triangleFlagId * 6 + 4] = vertexFlagId + 3;
                    triangles[triangleFlagId * 6 + 5] = vertexFlagId + 2;

                    ++triangleFlagId;
                    vertexFlagId += 4;
                }

                // Each sector is its own submesh, so materials[sectorId] below colours exactly
                // that sector.
                mesh.SetIndices(triangles, MeshTopology.Triangles, sectorId, true);

                materials[sectorId] = _sectors[sectorId % _sectors.Count].material;

                // create and setup content for one peace of wheel
                GameObject product = null;
                if (availiableProductsObjects.Count > 0)
                {
                    product = availiableProductsObjects[0];
                    availiableProductsObjects.RemoveAt(0);
                    product.SetActive(true);
                }
                else
                {
                    product = Instantiate(_pieceRewardPrefab, _pieceRewardsContainer);
                }
                _sector.Add(product);

                // Rotates the piece from the sector's middle angle. Example: 8 sectors, id 2 gives
                // 90 - 22.5 - 90 = -22.5 degrees.
                product.transform.localEulerAngles = new Vector3(0, 0, 90 - sectorAngle*0.5f - sectorAngle*sectorId);
                ImageEx itemImage = product.GetComponentInChildren<ImageEx>();
                if (itemImage != null)
                {
                    // The image is shown only for a positive count. The sprite is set only for the
                    // three known resolution names; any other name leaves the current sprite.
                    itemImage.enabled = cfg.count > 0;
                    var rewardImgCfg = _imagesCfg.Find(x => (int)x.type == cfg.type);
                    if (Kiss.Utils.Resolution.currentBuildInName == "hdpi")
                    {
                        itemImage.sprite = rewardImgCfg.hdpi;
                    }
                    else if (Kiss.Utils.Resolution.currentBuildInName == "mdpi")
                    {
                        itemImage.sprite = rewardImgCfg.mdpi;
                    }
                    else if (Kiss.Utils.Resolution.currentBuildInName == "xxhdpi")
                    {
                        itemImage.sprite = rewardImgCfg.xxhdpi;
                    }
                }
                Text itemCountText = product.GetComponentInChildren<Text>();
                if (itemCountText != null)
                {
                    // Reads the text colour from the sector configs in reverse order. Example:
                    // with two configs, sector 0 uses config 1's colour.
                    itemCountText.color = _sectors[_sectors.Count - 1 - sectorId % _sectors.Count].textColor;
                    itemCountText.text = cfg.count.ToString();
                }
                RectTransform itemPiece = product.transform as RectTransform;
                // The piece's width is the sector's arc length at the outer radius times the size
                // coefficient. Example: radius 10 with 8 sectors gives 2π * 10 / 8 ≈ 7.85, then *
                // 0.8 ≈ 6.28.
                itemPiece.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 2*Mathf.PI*_outerRadius*(sectorAngle/360)*_pieceSegmentsSizeCoef);

                sectorId++;
            }

            // Replaces the zero placeholder vertices with the filled arrays.
            mesh.vertices = vertices;
            mesh.uv = uv;

            meshRenderer.materials = materials;
            meshFilter.mesh = mesh;
        }

        /// <summary>
        /// Returns the spin state, stopping motion and rotation to rest, so the wheel starts from
        /// zero angle when enabled again.
        /// </summary>
        private void OnDisable()
        {
            _spinState = SpinState.Waiting;
            _currentAngValocity = 0;
            _stoppingBeginAngle = 0;
            _stoppingEndAngle = 0;
            _stoppingBeginVelocity = 0;
            _stoppingAcceleration = 0;
            _stoppingTime = 0;
            _stoppingCurrentTime = 0;
            transform.localEulerAngles = Vector3.zero;
        }
    }
}
