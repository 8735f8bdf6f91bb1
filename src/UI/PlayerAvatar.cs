/*
 * Shows a user photo in a RawImage and falls back to a placeholder texture when no photo is
 * available. The photo is requested at a size derived from the avatar's rect and the screen
 * height. LoadAvatar stores the photo and starts LoadAvatarTask through CoroutinesHost, stopping
 * any earlier load first. With unloadWhenDisabling set, OnDisable returns to the placeholder and
 * disposes the texture reference, and OnEnable reloads the stored photo. An optional animator gets
 * "avatarLoaded" false while loading and true when done. SetTexture also sets the UV rect and mask
 * parameters on a per-image copy of the material.
 */
namespace Kiss.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Kiss.Basic;
    using Kiss.Utils;

    using Mellemex.Utils;

    using UnityEngine;
    using UnityEngine.UI;

    public class PlayerAvatar : ValidateMonoBehaviour
    {
        /// <summary>
        /// Avatar photo
        /// </summary>
        [SerializeField]
        private RawImage _rawImage;

        /// <summary>
        /// Unknown avatar texture
        /// </summary>
        [SerializeField]
        private Texture2D _unknownAvatarTexture;

        /// <summary>
        /// Link to animator which will play loading animation
        /// </summary>
        [SerializeField]
        private Animator _loadingAnimatorReceiver;

        /// <summary>
        /// The avatar texture reference.
        /// </summary>
        private RemoteTexture.Reference _textureRef;

        /// <summary>
        /// Current coroutine of avatar loading
        /// </summary>
        private Coroutine _avatarLoadCoroutine;

        /// <summary>
        /// Avatar user photo currnet
        /// </summary>
        private UserPhoto _userPhoto;

        /// <summary>
        /// When true, the texture is released on disable and reloaded on enable. When false, loads
        /// start even while inactive, and repeating the same photo is skipped.
        /// </summary>
        public bool unloadWhenDisabling = true;

        /// <summary>
        /// Current loaded avatar pexture
        /// </summary>
        public Texture avatarTexture
        {
            get
            {
                return this._rawImage.texture;
            }
        }

        /// <summary>
        /// The rawImage that renders avatar
        /// </summary>
        public RawImage rawImage
        {
            get
            {
                return this._rawImage;
            }
        }

        /// <summary>
        /// Load avatar and process it how does it want
        /// </summary>
        public void LoadAvatar(UserPhoto userPhoto)
        {
            if (userPhoto == null)
            {
                this.Reset();
                return;
            }

            // The shortcut applies only when textures are kept, because in unload mode the earlier
            // texture may already have been released.
            if (this._userPhoto != null && this._userPhoto.Equals(userPhoto) && !this.unloadWhenDisabling) 
            {
                if (this._loadingAnimatorReceiver != null)
                {
                    this._loadingAnimatorReceiver.SetBool("avatarLoaded", true);
                }

                return;
            }

            // Any earlier load is stopped so that two loads never write to the same image.
            if (this._avatarLoadCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(this._avatarLoadCoroutine);
            }

            this._userPhoto = userPhoto;

            // Because && binds tighter than ||, in unload mode an inactive avatar only stores the
            // photo, and OnEnable starts the load later.
            if (!this.unloadWhenDisabling || this.enabled && this.gameObject.activeInHierarchy)
            {
                this._avatarLoadCoroutine = CoroutinesHost.StartCoroutine(this.LoadAvatarTask());
            }
        }
        
        /// <summary>
        /// Reset avatar a unknow avatar texture
        /// </summary>
        public void Reset()
        {
            // The photo is also cleared here, so a later OnEnable does not reload it.
            this.SetTexture(this._unknownAvatarTexture);

            if (this._loadingAnimatorReceiver != null)
            {
                this._loadingAnimatorReceiver.SetBool("avatarLoaded", false);
            }

            this._userPhoto = null;

            if (this._textureRef != null)
            {
                this._textureRef.Dispose();
            }
        }

        /// <summary>
        /// Load avatar texture when being enabled
        /// </summary>
        private void OnEnable()
        {
            // A reload happens only when a photo is stored and unload mode is on.
            if (this._userPhoto != null && this.unloadWhenDisabling) 
            {
                if (this._avatarLoadCoroutine != null)
                {
                    CoroutinesHost.StopCoroutine(this._avatarLoadCoroutine);
                }

                if (this._loadingAnimatorReceiver != null)
                {
                    this._loadingAnimatorReceiver.SetBool("avatarLoaded", false);
                }

                this._avatarLoadCoroutine = CoroutinesHost.StartCoroutine(this.LoadAvatarTask());
            }
        }

        /// <summary>
        /// Unload avatar texture when disabling
        /// </summary>
        private void OnDisable()
        {
            if (this.unloadWhenDisabling)
            {
                this.SetTexture(this._unknownAvatarTexture);

                if (this._avatarLoadCoroutine != null)
                {
                    CoroutinesHost.StopCoroutine(this._avatarLoadCoroutine);
                }

                // The handle is cleared so LoadAvatar and OnEnable do not stop a finished
                // coroutine.
                this._avatarLoadCoroutine = null;

                if (this._textureRef != null)
                {
                    this._textureRef.Dispose();
                }
            }
        }

        /// <summary>
        /// Avatar loading task
        /// </summary>
        private IEnumerator LoadAvatarTask()
        {
            if (this.rawImage == null)
            {
                Debug.LogError("rawImage is null! Check object parameters", this.gameObject);
                yield break;
            }

            if (this._loadingAnimatorReceiver != null)
            {
                this._loadingAnimatorReceiver.SetBool("avatarLoaded", false);
            }

            // The placeholder stays visible for as long as the download runs.
            this.SetTexture(this._unknownAvatarTexture);

            if (this._userPhoto == null)
            {
                yield break;
            }

            // The scale is 960 divided by the screen height. At height 1920 the scale is 0.5, so a
            // rect 100 wide requests a 200 px photo.
            float screenScale = 960f / Screen.currentResolution.height;

            float avatarReferenceSize = (this.transform as RectTransform).rect.width;
            float avatarRealReferenceSize = avatarReferenceSize / screenScale;

            // The cast truncates the size, so 199.9 becomes 199.
            string url = this._userPhoto.GetPhoto((int)avatarRealReferenceSize);

            // Without a URL the placeholder stays and "avatarLoaded" remains false.
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }

            this._textureRef = RemoteTexture.GetTexture(url, this.gameObject);

            // The reference itself is yielded, and the coroutine resumes once it is done.
            yield return this._textureRef;

            // An empty error means the download succeeded; otherwise the placeholder is shown.
            if (this._textureRef != null && string.IsNullOrEmpty(this._textureRef.error)) 
            {
                this.SetTexture(this._textureRef.texture);
            } 
            else 
            {
                this.SetTexture(this._unknownAvatarTexture);
            }

            // "avatarLoaded" becomes true even after an error, because only the reference is
            // checked.
            if (this._textureRef != null && this._loadingAnimatorReceiver != null)
            {
                this._loadingAnimatorReceiver.SetBool("avatarLoaded", true);
            }

            this._avatarLoadCoroutine = null;
        }

        private void SetTexture(Texture2D texture)
        {
            // A null texture is ignored, so with no placeholder assigned the previous texture
            // stays.
            if (this._rawImage == null || texture == null)
            {
                return;
            }

            this.rawImage.texture = texture;

            // Following the _ST layout, x and y become the UV size and z and w the UV offset.
            Vector4 param = MaskedRemoteRawImage.CalculateMaterialParameter(new Vector2(this._rawImage.texture.width, this._rawImage.texture.height));

            this._rawImage.uvRect = new Rect(param.z, param.w, param.x, param.y);
            // The material is copied so that setting _MaskTex_ST affects only this image. Each
            // call creates another copy.
            this._rawImage.material = new Material(this._rawImage.material);
            this._rawImage.material.SetVector("_MaskTex_ST", param);
        }
    }
}
