/*
 * After a remote texture loads, crops it to a centred square through the RawImage's UV rect. The
 * same scale and offset go to a per-image copy of the material as _MaskTex_ST.
 */
using UnityEngine;

namespace Kiss.UI {
    public class MaskedRemoteRawImage : RemoteRawImage {
        protected override void OnLoaded() {
            base.OnLoaded();

            var textureSize = new Vector2(rawImage.texture.width, rawImage.texture.height);

            Vector4 materialParameter = CalculateMaterialParameter(textureSize);
            rawImage.uvRect = new Rect(materialParameter.z, materialParameter.w, materialParameter.x, materialParameter.y);

            // Copying the material keeps the vector from changing images that share the original.
            rawImage.material = new Material(rawImage.material);
            rawImage.material.SetVector("_MaskTex_ST", materialParameter);
        }

        /// <summary>
        /// Returns width, height, x offset and y offset in UV terms; a 200x100 texture gives
        /// (0.495, 0.99, 0.255, 0.005), a centred 99x99-pixel square with a 0.5% margin.
        /// </summary>
        public static Vector4 CalculateMaterialParameter(Vector2 textureSize) {
            float aspect = textureSize.x / textureSize.y;

            Vector4 materialParameter = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

            float newSize = 0.99f;
            float center = (1 - newSize) * 0.5f;

            if (aspect < 1) {
                materialParameter = new Vector4(
                    newSize, 
                    newSize * aspect, 
                    center, 
                    (1 - 1 * aspect) / 2 + center);
            } else {
                materialParameter = new Vector4(
                    newSize / aspect, 
                    newSize, 
                    (1 - 1 / aspect) / 2 + center, 
                    center);
            }

            return materialParameter;
        }
    }
}
