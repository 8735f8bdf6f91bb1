/*
 * Serializable emoji entries, each pairing a code and its replacement code with a sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI
{
	public class EmojiData
	{
		[System.Serializable]
		public class SpriteData
		{
			public string code;
			public string replacementCode;
			public Sprite sprite;
		}

		public List<SpriteData> sprites = new List<SpriteData>();
	}
}
