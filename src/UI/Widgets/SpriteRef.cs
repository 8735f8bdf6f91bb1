/*
 * Serializable sprite holder that converts implicitly to Sprite, giving null for a null holder.
 */
using System;
using UnityEngine;

namespace Kiss
{
	[Serializable]
	public class SpriteRef
	{
		[SerializeField]
		private Sprite _sprite;

		public Sprite sprite
		{
			get { return _sprite; }
		}

		public static implicit operator Sprite(SpriteRef reference)
		{
			return reference != null ? reference.sprite : null;
		}
	}
}
