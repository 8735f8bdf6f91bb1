/*
 * Shows a texture fetched by URL in a RawImage, hiding the image while it loads and fading it in
 * once it arrives. Loading and fades run as coroutines on CoroutinesHost, and their handles are
 * kept so a new Load, disabling or destroying can stop them. The callbacks given to Load are held
 * until the load finishes or is replaced. The last requested URL is loaded again when the
 * component is re-enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Mellemex.Utils;
using Kiss.Utils;

namespace Kiss.UI {
    [RequireComponent(typeof(RawImage))]
	public class RemoteRawImage : MonoBehaviour {
        public bool autoAdjustSize;
        public bool canExpand;

        private RawImage _rawImage;
        public RawImage rawImage {
            get {
                // Unity's null check is true for a destroyed component, so GetComponent is skipped
                // then and the getter returns whatever was cached, or null.
                if(this != null) {
                    if (_rawImage == null) {
                        _rawImage = GetComponent<RawImage>();
                    }
                }

                return _rawImage;
            }
        }

		public RectTransform rectTransform { get{ return rawImage.rectTransform; } }

        private Utils.RemoteTexture.Reference _textureRef;
        public string url {
            get {
                if (_textureRef != null) {
                    return _textureRef.url;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// This is true only once a load has both finished and been marked loaded; OnDisable resets
        /// it.
        /// </summary>
        public bool isLoaded { get { return _textureRef != null && _textureRef.isReady && _loaded; } }

        /// <summary>
        /// This is set when a load starts, not when it completes, so OnEnable also retries an
        /// unfinished URL.
        /// </summary>
        private string _loadedTextureUrl;

        public float maxSize = 20;

		private Coroutine _loadingCoroutine;

        private Coroutine _appearCoroutine;
        private Coroutine _disappearCoroutine;
        private float _appearTime = 0.3f;

        private Action _onLoaded;
        private Action _onLoadCancelled;

        private bool _loaded;

        public void Load(string url, float appearTime = 0.3f, Action onLoaded = null, Action onLoadCancelled = null) {
            if (rawImage == null) {
                return;
            }

            // For the same URL as the current reference, no new load starts: while it is still
            // loading the callback is queued, otherwise it runs now. Load("") with no reference
            // also lands here and calls onLoaded at once. onLoadCancelled is not stored in this
            // branch.
            if (url == this.url) {
                if (_loadingCoroutine != null) {
                    _onLoaded += onLoaded;
                } else {
                    if (onLoaded != null) {
                        onLoaded();
                    }
                }

                if (!string.IsNullOrEmpty(url)) {
                    SetImageAlpha(1);
                }
                    
                return;
            }
            
            // A different URL cancels the pending load, fires its cancel callback and drops both
            // old callbacks before the new ones are stored.
            if (_loadingCoroutine != null) {
                CoroutinesHost.StopCoroutine(_loadingCoroutine);
                _loadingCoroutine = null;
                if(_onLoadCancelled != null) {
                    _onLoadCancelled();
                }
                _onLoaded = null;
                _onLoadCancelled = null;
            }

            if (_appearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_appearCoroutine);
                _appearCoroutine = null;
            }

            if (_disappearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_disappearCoroutine);
                _disappearCoroutine = null;
            }

            _appearTime = appearTime;
            _onLoaded = onLoaded;
            _onLoadCancelled = onLoadCancelled;

            // The image stays hidden until the new texture fades in; an empty URL leaves it
            // hidden.
            SetImageAlpha(0);
            
            if(string.IsNullOrEmpty(url)) {
                return;
            }

            _loaded = false;
            _loadingCoroutine = CoroutinesHost.StartCoroutine(LoadTexture(url));
        }

        public void Disappear() {
            if (_appearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_appearCoroutine);
                _appearCoroutine = null;
            }

            if (_disappearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_disappearCoroutine);
                _disappearCoroutine = null;
            }

            // Disappear always fades out over 0.3 seconds, whatever appearTime Load was given.
            float _disappearTime = 0.3f;

            _disappearCoroutine = CoroutinesHost.StartCoroutine(Disappear(_disappearTime));
        }

        /// <summary>
        /// Reset clears the shown texture and disposes the reference but keeps the field, so url
        /// still reads from it.
        /// </summary>
        public void Reset() {
            if(rawImage != null) {
                rawImage.texture = null;
            }

            if (_textureRef != null) {
                _textureRef.Dispose();
            }
        }

        private void Awake() {
            _rawImage = GetComponent<RawImage>();
        }

        private void OnEnable() {
            if (!string.IsNullOrEmpty(_loadedTextureUrl)) {
                // Zero appear time shows the image at once instead of fading it in.
                Load(_loadedTextureUrl, 0f);
            }
        }

        private void OnDisable() {
            // A cancelled load reports through onLoadCancelled; unlike in Load, the pending
            // onLoaded is left in place.
            if (_loadingCoroutine != null) {
                if(_onLoadCancelled != null) {
                    _onLoadCancelled();
                }
                _onLoadCancelled = null;
                CoroutinesHost.StopCoroutine(_loadingCoroutine);
                _loadingCoroutine = null;
            }

            if (_appearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_appearCoroutine);
                _appearCoroutine = null;
            }

            if (_disappearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_disappearCoroutine);
                _disappearCoroutine = null;
            }

            if (_textureRef != null) {
                // The reference is disposed while disabled and _loaded is cleared, so isLoaded
                // reads false until a load completes again.
                _textureRef.Dispose();
            }

            _loaded = false;

            SetImageAlpha(0);
        }

        private void OnDestroy() {
            if (_loadingCoroutine != null) {
                if(_onLoadCancelled != null) {
                    _onLoadCancelled();
                }
                CoroutinesHost.StopCoroutine(_loadingCoroutine);
                _loadingCoroutine = null;
            }

            if (_appearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_appearCoroutine);
            }

            if (_disappearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_disappearCoroutine);
            }

            _appearCoroutine = null;
            _disappearCoroutine = null;
        }

        private void SetImageAlpha(float newAplha) {
            Color imgColor = rawImage.color;
            imgColor.a = newAplha;
            rawImage.color = imgColor;
        }

        private IEnumerator LoadTexture(string url) {
            if (string.IsNullOrEmpty(url)) {
                yield break;
            }

            _loadedTextureUrl = url;

            _textureRef = Utils.RemoteTexture.GetTexture(url, gameObject);
            // The reference is yielded as the wait, so the coroutine resumes when the remote
            // texture is ready or has failed.
            yield return _textureRef;

            if (rawImage != null && _textureRef != null) {
                // A failed fetch clears the texture and leaves the image hidden, with no callback
                // fired.
                if (!_textureRef.isFailed) {
                    rawImage.texture = _textureRef.texture;
                    if (autoAdjustSize) {
                        // With autoAdjustSize set, the image is resized by the texture's aspect,
                        // passing maxSize and canExpand.
                        rawImage.AdjustSizeByAspect(maxSize, canExpand);
                    }
                    OnLoaded();
                    _loaded = true;
                } else {
                    rawImage.texture = null;
                }
            }

            _loadingCoroutine = null;
        }

        /// <summary>
        /// Overrides act on the new texture; this base part fires the pending onLoaded callbacks
        /// once and restarts the fade-in.
        /// </summary>
        protected virtual void OnLoaded() {
            _loadingCoroutine = null;
            _loaded = true;
            if (_onLoaded != null) {
                _onLoaded();
            }
            _onLoaded = null;

            if (_disappearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_disappearCoroutine);
                _disappearCoroutine = null;
            }

            if (_appearCoroutine != null) {
                CoroutinesHost.StopCoroutine(_appearCoroutine);
                _appearCoroutine = null;
            }

            _appearCoroutine = CoroutinesHost.StartCoroutine(Appear(_appearTime));
        }

        private IEnumerator Appear(float time) {
            // Times below float.Epsilon, including the 0 passed from OnEnable, skip the fade.
            if (time < float.Epsilon) {
                SetImageAlpha(1);
                _appearCoroutine = null;
                yield break;
            }

            float currTime = 0;
            Color currentColor = rawImage.color;
            while (currTime < time){
                // Alpha follows elapsed / time: with time 0.3, 0.15 seconds in gives 0.5, and the
                // end sets exactly 1.
                currentColor.a = Mathf.Clamp01((currTime / time));
                rawImage.color = currentColor;

                currTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            SetImageAlpha(1);
            _appearCoroutine = null;
        }

        private IEnumerator Disappear(float time) {
            float currTime = 0;
            Color currentColor = rawImage.color;
            while (currTime < time){
                // The fade starts at 1 whatever the current alpha; 0.15 seconds into a 0.3-second
                // fade gives 0.5.
                currentColor.a = Mathf.Clamp01(1 - (currTime / time));
                rawImage.color = currentColor;

                currTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            SetImageAlpha(0);
            _disappearCoroutine = null;
        }

        private IEnumerator DelayedOnLoaded() {
            // This waits until the end of the frame before running OnLoaded.
            yield return new WaitForEndOfFrame();
            OnLoaded();
        }
    }
}
