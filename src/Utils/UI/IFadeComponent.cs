/*
 * Base for fading a graphic between invisible and the alpha it had when first initialized.
 * Subclasses expose the alpha, an enabled switch and the graphic lookup; InitIfNot runs that
 * lookup once and caches the starting alpha. Fade and Show start a stepped coroutine and ignore
 * new requests until it ends, while the Immidiately variants stop it and jump to the end state.
 */
using System.Collections;
using UnityEngine;

namespace Kiss.Utils.UI {

    public abstract class IFadeComponent : MonoBehaviour {
        /// <summary>
        /// Captured at first init; every fade scales from this value, so it is the fully shown
        /// level.
        /// </summary>
        float _cachedAlpha;
        bool _fadeInProgress;
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_fadeTime")] 
        float _duration = 1f;
        int _fadeSteps = 25;

        public Easing.EasingType easing;

        bool _inited;

        protected abstract float graphicAlpha { get; set; }
        protected abstract bool graphicEnabled { set; }

        protected abstract void InitGraphic();

        public bool inProgress
        {
            get { return _fadeInProgress; }
        }

        void Awake()
        {
            InitIfNot();
        }

        public void Fade()
        {
            if (!_fadeInProgress)
            {
                StartCoroutine(Fade(_duration, true));
            }
        }

        public void Show()
        {
            if (!_fadeInProgress)
            {
                StartCoroutine(Fade(_duration, false));
            }
        }

        public void Fade(float duration)
        {
            if (!_fadeInProgress)
            {
                StartCoroutine(Fade(duration, true));
            }
        }

        public void Show(float duration)
        {
            if (!_fadeInProgress)
            {
                StartCoroutine(Fade(duration, false));
            }
        }

        public void FadeImmidiately()
        {
            StopAllCoroutines();
            InitIfNot();
            graphicAlpha = 0f;
            graphicEnabled = false;
            _fadeInProgress = false;
        }

        public void ShowImmidiately()
        {
            StopAllCoroutines();
            InitIfNot();
            graphicAlpha = _cachedAlpha;
            graphicEnabled = true;
            _fadeInProgress = false;
        }

        IEnumerator Fade(float time, bool isFading)
        {
            InitIfNot();
            _fadeInProgress = true;
            float fadeAlpha = graphicAlpha;
            // The duration is split into 25 equal waits, e.g. 0.04 s each for 1 s, and the loop
            // writes alpha 26 times from t = 0 to t = 1.
            WaitForSeconds wait = new WaitForSeconds(time / _fadeSteps);
            // Enabled before the ramp so a Show from the hidden state is visible while alpha
            // rises.
            graphicEnabled = true;

            for (int i = 0; i <= _fadeSteps; i++)
            {
                float t = (float)i / _fadeSteps;
                float fadeCoeff = isFading ? Easing.Get(t, 1f, 0f, easing) : Easing.Get(t, 0f, 1f, easing);

                // Alpha is the cached level times the eased coefficient; e.g. cached 0.8 with an
                // easing giving 0.5 at the midpoint yields 0.4.
                graphicAlpha = _cachedAlpha * fadeCoeff;
    
                yield return wait;
            }
            // A finished fade leaves the graphic disabled, and a finished show leaves it enabled.
            graphicEnabled = !isFading;

            _fadeInProgress = false;
        }

        void InitIfNot()
        {
            if (!_inited)
            {
                InitGraphic();
                _cachedAlpha = graphicAlpha;
                _inited = true;
            }
        }

        void OnDisable()
        {
            // Disabling stops the coroutine before it can clear the flag, so it is cleared here;
            // otherwise later Fade and Show calls would be ignored.
            _fadeInProgress = false;
            StopAllCoroutines();
        }
    }
}
