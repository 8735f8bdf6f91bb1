// Stands in for Unity's UnityEngine.LayerMask, with the built-in layers and the game's "TopUI" user layer.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] _layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "TopUI" };

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_layerNames, layerName);
		}
	}
}
