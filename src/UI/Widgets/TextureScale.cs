/*
 * Resizes a texture in place by bilinear sampling. Each target pixel maps to a fractional source
 * position and blends the four source pixels around it. The new pixels then replace the texture's
 * content through Resize, SetPixels and Apply.
 */
using UnityEngine;

namespace Kiss.UI
{
	public static class TextureScale
	{
		public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
		{
			Color[] pixels = texture.GetPixels();
			int width = texture.width;
			int height = texture.height;
			// The ratio maps the first target pixel to the first source pixel and the last to the
			// last. For example, width 4 scaled to 7 gives a ratio of 0.5, so target x 3 reads
			// source 1.5. A target size of 1 samples only pixel 0.
			float ratioX = newWidth > 1 ? (float)(width - 1) / (newWidth - 1) : 0f;
			float ratioY = newHeight > 1 ? (float)(height - 1) / (newHeight - 1) : 0f;
			Color[] scaled = new Color[newWidth * newHeight];
			for (int y = 0; y < newHeight; y++)
			{
				float sourceY = y * ratioY;
				int y0 = (int)sourceY;
				// Clamping keeps the last row and column from reading past the source edge.
				int y1 = Mathf.Min(y0 + 1, height - 1);
				for (int x = 0; x < newWidth; x++)
				{
					float sourceX = x * ratioX;
					int x0 = (int)sourceX;
					int x1 = Mathf.Min(x0 + 1, width - 1);
					Color bottom = Color.Lerp(pixels[y0 * width + x0], pixels[y0 * width + x1], sourceX - x0);
					Color top = Color.Lerp(pixels[y1 * width + x0], pixels[y1 * width + x1], sourceX - x0);
					scaled[y * newWidth + x] = Color.Lerp(bottom, top, sourceY - y0);
				}
			}
			// The pixels are read before Resize because Unity leaves a resized texture's contents
			// undefined.
			texture.Resize(newWidth, newHeight);
			texture.SetPixels(scaled);
			texture.Apply();
		}
	}
}
