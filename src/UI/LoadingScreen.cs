/*
 * Full-screen loading overlay that fades in, reports progress and fades out. Show resets progress,
 * can start cycling help texts, and starts a given task after appearTime seconds. From then on,
 * Update copies the task's progress and calls Hide once the task is processed or failed. Update
 * also eases the bar, writes the percentage and fades the CanvasGroup, deactivating the object
 * when it is nearly transparent. Callers without a task drive the overlay through SetProgress and
 * Hide.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Network;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class LoadingScreen : SingletonMonoBehaviour<LoadingScreen>
    {
        [SerializeField]
        private Slider _progressBar = null;
        [SerializeField]
        private Text _progressText = null;
        [SerializeField]
        [DontValidate]
        private Text _helpText = null;
        [SerializeField]
        private Canvas _canvas = null;

        private CanvasGroup _canvasGroup;
        private float _progress;
        private bool _visible;
        private AsyncTask _task;
        private Coroutine _helpTextsCoroutine;

        /// <summary>
        /// Per-second easing rate for the bar: at 60 frames per second with a value of 10, the bar
        /// closes about a sixth of the remaining gap each frame.
        /// </summary>
        public float progressBarSmoothCoef = 10f;
        /// <summary>
        /// Seconds for a full fade and the delay before a task starts; at 10.5, the alpha changes
        /// by about 0.095 per second.
        /// </summary>
        public float appearTime = 10.5f;

        private List<HelpTexts> _helpTexts = new List<HelpTexts>();
        private float _helpTextsDelay = 5;

        public bool visible
        {
            get
            {
                return this._visible;
            }
        }

        public void Show(AsyncTask task = null, bool showProgress = true, bool showHelp = false)
        {
            _task = task;
            _visible = true;

            _progress = 0;
            _canvas.enabled = true;

            gameObject.SetActive(true);

            if (_progressBar)
            {
                _progressBar.value = 0;
                _progressBar.gameObject.SetActive(showProgress);
            }

            // set up progress text
            if (_progressText)
            {
                _progressText.text = "0 %";
            }
            // set up help text
            if (!showHelp)
            {
                _helpText.text = string.Empty;
            }
            else
            {
                // A previous cycle is stopped so that only one coroutine writes the help text.
                if (_helpTextsCoroutine != null)
                {
                    StopCoroutine(_helpTextsCoroutine);
                }
                _helpTextsCoroutine = StartCoroutine(ShowHelpTexts());
            }

            if (_task != null)
            {
                // The task is started through a separate host rather than by this object, once the
                // fade-in time has passed.
                CoroutinesHost.StartCoroutine(DelayedTaskStart());
            }
        }

        private IEnumerator DelayedTaskStart()
        {
            yield return new WaitForSeconds(appearTime);
            _task.Start();
        }

        public void Hide()
        {
            _visible = false;

            if (_helpTextsCoroutine != null)
            {
                StopCoroutine(_helpTextsCoroutine);
            }
        }

        public void SetProgress(float progress)
        {
            _progress = progress;
        }

        /// <summary>
        /// Установить список подсказок
        /// </summary>
        public void SetHelpTexts(List<HelpTexts> helpTexts)
        {
            _helpTexts = helpTexts;
        }

        private void Awake()
        {
            base.Awake();

            _canvasGroup = GetComponent<CanvasGroup>();
            gameObject.SetActive(false);
        }

        private IEnumerator ShowHelpTexts()
        {
            // как только подгружаем подсказки (они грузятся при подключении контроллера) - выводим их
            while (_helpTexts.Count == 0)
            {
                yield return new WaitForEndOfFrame();
            }

            // Texts are shown once each, in order and five seconds apart, skipping null entries;
            // the last one stays on screen and the coroutine then ends.
            for (int currentHelpTextId = 0; currentHelpTextId < _helpTexts.Count; currentHelpTextId++)
            {
                if (_helpTexts[currentHelpTextId] == null)
                {
                    continue;
                }

                // Literal backslash-n sequences in the localized text become real line breaks.
                _helpText.text = _helpTexts[currentHelpTextId].GetLocalizedHelpText().Replace("\\n", "\n");
                yield return new WaitForSeconds(_helpTextsDelay);
            }
        }

        private void Update()
        {
            if (_task != null)
            {
                _progress = _task.progress;

                // Hide is called on every frame after the task finishes; it only clears the flag
                // and stops the help coroutine, so repeating it changes nothing further.
                if (_task.state == AsyncTask.State.Processed || _task.state == AsyncTask.State.Failed)
                {
                    Hide();
                }
            }

            // show progress bar smoothly
            if (_progressBar)
            {
                _progressBar.value = Mathf.Lerp(_progressBar.value, _progress, Time.deltaTime*progressBarSmoothCoef);
            }

            if (_progressText)
            {
                // The percentage is floored from the raw progress, not the eased bar value, so
                // 0.456 shows "45 %".
                _progressText.text = Mathf.FloorToInt(_progress*100).ToString() + " %";
            }

            if (_canvasGroup)
            {
                if (_visible)
                {
                    if (_canvasGroup.alpha < 1)
                    {
                        _canvasGroup.alpha += 1/appearTime*Time.deltaTime;
                    }
                }
                else
                {
                    _canvasGroup.alpha -= 1/appearTime*Time.deltaTime;

                    if (_canvasGroup.alpha < 0.01f)
                    {
                        // Below 0.01 alpha the overlay is switched off, which also stops Update
                        // until the next Show.
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
