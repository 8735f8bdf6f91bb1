using UnityEngine;

namespace Kiss.UI
{
	public static class TextureScale
	{
		public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
		{
			texture.width = newWidth;
			texture.height = newHeight;
		}
	}
}
