/*
 * Text component whose textWithImages keeps the raw string and displays it with every <url=...>
 * tag removed.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss
{
	public class TextWithImages : Text
	{
		public static class LevelFrameSide
		{
			public const int right = 0;
		}

		private static readonly Regex _imageTag = new Regex("<url=[^>]*>");

		[SerializeField]
		private Vector2 _imagesOffset;

		private string _textWithImages = "";

		public Vector2 ImagesOffset
		{
			get { return _imagesOffset; }
			set { _imagesOffset = value; }
		}

		public string textWithImages
		{
			get { return _textWithImages; }
			set
			{
				// Null is stored as empty, and "Hi <url=a>there" displays as "Hi there".
				_textWithImages = value ?? "";
				text = _imageTag.Replace(_textWithImages, string.Empty);
			}
		}
	}
}
