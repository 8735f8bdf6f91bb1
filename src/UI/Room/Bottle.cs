/*
 * Spins the bottle so it ends up pointing at a player slot of the room view. Rotate shows the
 * bottle and starts a coroutine that eases the bottle and its shadow from their current angle to
 * the slot's direction plus several extra turns. It then pauses, raises onSpinFinished and hides
 * the bottle through the animator. SetView must be called before spinning, because the target
 * angle comes from the view's slots and container. CheckTargetDirection can change the target
 * while a spin runs, and _currentTargetPosition stays -1 when no spin is in progress.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Kiss.UI.Room
{
    [RequireComponent(typeof(RemoteRawImage))]
    public class Bottle : MonoBehaviour
    {
        public event Action onSpinFinished;

        /// <summary>
        /// Write-only. Setting it starts loading the image into the RemoteRawImage.
        /// </summary>
        public string imageUrl { set { _image.Load(value, 0.3f); } }

        [SerializeField] private AnimationCurve _easeFunc;
        [SerializeField] private Transform _shadow;
        
        // animator anim
        [SerializeField] private Animator _animator;

        [SerializeField]
        private float _spinTime = 2;  // 2

        [SerializeField]
        private float _spinPauseTime = 2;  // 2

        [SerializeField]
        private int _rotatesInSpin = 3;  // 3

        private RoomScreenView _view;

        private RemoteRawImage _image;
        private float _targetAngle;

        /// <summary>
        /// Controls only the debug logging about target angles.
        /// </summary>
        private bool _verboseLogging = false;

        //Данные для динамики
        private int _currentTargetPosition = -1;

        public void SetView(RoomScreenView view)
        {
            _view = view;
        }

        public void Reset()
        {
            StopAllCoroutines();
            _animator.SetBool("visible", false);
        }

        public void Rotate(int targetPosition, float spinningTime)
        {
            // The spinningTime passed in covers both motion and the pause. With 5 passed in and a
            // pause of 2, the bottle moves for 3. When spinningTime is at most the pause, the
            // motion loop does not run.
            _spinTime = spinningTime - _spinPauseTime;

            // anim
            _animator.SetBool("visible", true);

            // Any earlier spin is stopped first, so only one coroutine ever drives the transform.
            StopAllCoroutines();
            
            StartCoroutine(RotateAnimation(targetPosition));
        }

        public void CheckTargetDirection(int targetPosition)
        {
            // Retargets only while a spin is running and only when the target has changed. The
            // running loop reads _targetAngle every frame, so the new angle takes effect mid-spin.
            if(_currentTargetPosition != targetPosition && _currentTargetPosition != -1)
            {
                if (_verboseLogging)
                {
                    Debug.Log("Target player position was changed after starting rotation! Changing target...");
                }

                //Находим угол, на который нужно будет повернуть бутылку
                _targetAngle = MathUtils.AngleBetween360(Vector3.up, _view.playerSlots[targetPosition].transform.position - _view.playersContainer.position) - _rotatesInSpin * 360;

                if (_verboseLogging)
                {
                    Debug.Log("Now bottle will be on player N: " + targetPosition + " / Angle will be: " + Mathf.Round(Mathf.Abs(_targetAngle % 360)));
                }
            }
        }

        private void Awake()
        {
            _image = GetComponent<RemoteRawImage>();
        }
        
        private IEnumerator RotateAnimation(int targetPosition)
        {
            _currentTargetPosition = targetPosition;

            // The start angle is read once. The target computed next is the slot's direction from
            // up minus _rotatesInSpin full turns. For a slot at 90 degrees and 3 turns it is 90 -
            // 1080 = -990, so the lerp sweeps three extra turns before stopping on the slot.
            var initialAngle = transform.eulerAngles.z;

            //Находим угол, на который нужно будет повернуть бутылку
            _targetAngle = MathUtils.AngleBetween360(Vector3.up, _view.playerSlots[targetPosition].transform.position - _view.playersContainer.position) - _rotatesInSpin * 360;

            if (_verboseLogging)
            {
                Debug.Log("Bottle must be on player N: " + targetPosition + " / Angle must be: " + Mathf.Round(Mathf.Abs(_targetAngle % 360)));
            }

            var time = 0f;
            while (time < _spinTime)
            {
                // Normalised time is clamped and shaped by the ease curve. The bottle and the
                // shadow get the same angle so they stay aligned.
                var coef = Mathf.Clamp01(time / _spinTime);
                var easeCoef = _easeFunc.Evaluate(coef);

                transform.eulerAngles = new Vector3(0f, 0f, Mathf.Lerp(initialAngle, _targetAngle, easeCoef));

                _shadow.eulerAngles = new Vector3(0f, 0f, Mathf.Lerp(initialAngle, _targetAngle, easeCoef));
                time += Time.deltaTime;

                // Time advances by deltaTime on each frame, so the motion lasts about _spinTime
                // regardless of frame rate.
                yield return new WaitForEndOfFrame();
            }

            // The bottle rests on its target for the pause before listeners are notified.
            yield return new WaitForSeconds(_spinPauseTime);

            if (onSpinFinished != null)
            {
                onSpinFinished();
            }
            
            // анимация исчезновения
            _animator.SetBool("visible", false);

            // Marks the bottle idle so later CheckTargetDirection calls do nothing.
            _currentTargetPosition = -1;
        }
    } 
}
