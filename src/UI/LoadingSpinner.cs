/*
 * Fades a spinner's CanvasGroup in and out and runs its Animator only while it is visible. Show
 * and Hide each stop the fade in progress before starting theirs, so fades never overlap. When a
 * task is given, it runs on CoroutinesHost and the spinner hides once it returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Mellemex.Utils;

namespace Kiss.UI {
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Animator))]
    public class LoadingSpinner : MonoBehaviour {
        [SerializeField]
        private float _fadeTime = 1;

        private CanvasGroup _canvasGroup;
        private Animator _animator;

        private Coroutine _coroutine;

        private void Awake() {
            _canvasGroup = GetComponent<CanvasGroup>();
            _animator = GetComponent<Animator>();

            // The spinner starts fully transparent, with the animation off, until Show is called.
            _canvasGroup.alpha = 0;
            _animator.enabled = false;
        }

        public void Show(AsyncTask task = null) {
            gameObject.SetActive(true);
            if (_coroutine != null) {
                StopCoroutine(_coroutine);
            }
            _coroutine = StartCoroutine(ShowSpinner());

            if (task != null) {
                CoroutinesHost.StartCoroutine(ProcessTask(task));
            }
        }

        public void ShowImmediate(AsyncTask task = null) {
            gameObject.SetActive(true);
            _animator.enabled = true;
            _canvasGroup.alpha = 1;

            if(task != null) {
                // A waiting task is started here. A task in any other state is left to run
                // elsewhere, and the spinner hides on its completion or failure event.
                if(task.state == AsyncTask.State.Waiting) {
                    CoroutinesHost.StartCoroutine(ProcessTask(task));
                } else {
                    task.onCompleted += Hide;
                    task.onFailed += (err) => { Hide(); };
                }
            }
        }

        public void Hide() {
            if (_coroutine != null) {
                StopCoroutine(_coroutine);
            }

            // StartCoroutine fails on an inactive object, so a spinner that is already hidden is
            // left as it is.
            if(gameObject.activeInHierarchy) {
                _coroutine = StartCoroutine(HideSpinner());
            }
        }

        private IEnumerator ShowSpinner() {
            _animator.enabled = true;
            while (_canvasGroup.alpha < 1) {
                // Alpha rises by deltaTime / _fadeTime per frame; e.g. with _fadeTime 0.5 at 60
                // fps it adds about 0.033 and reaches 1 in about 30 frames.
                _canvasGroup.alpha += Time.deltaTime / _fadeTime;
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator HideSpinner() {
            while (_canvasGroup.alpha > 0) {
                _canvasGroup.alpha -= Time.deltaTime / _fadeTime;
                yield return new WaitForEndOfFrame();
            }

            _animator.enabled = false;
            // The object is deactivated only after the fade reaches 0, so Show must reactivate it.
            gameObject.SetActive(false);
        }

        private IEnumerator ProcessTask(AsyncTask task) {
            // Exceptions reported by SafeYield are logged, and Hide then runs after the yield
            // returns.
            yield return CoroutinesHost.SafeYield(task.ProcessTask(), (exc) => { Debug.LogException(exc); });
            Hide();
        }
    }
}
