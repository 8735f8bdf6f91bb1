// Stands in for Unity's UnityEngine.UI graphics: Graphic, Image, RawImage, Text. State only, nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		static readonly Material _defaultMaterial = new Material { name = "Default UI Material" };

		[SerializeField]
		Color _color = Color.white;

		[SerializeField]
		bool _raycastTarget = true;

		[SerializeField]
		Material _material;

		public virtual Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return _raycastTarget; }
			set { _raycastTarget = value; }
		}

		public virtual Material material
		{
			get { return _material != null ? _material : _defaultMaterial; }
			set { _material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public virtual void SetNativeSize()
		{
		}
	}

	public class Image : Graphic
	{
		[SerializeField]
		Sprite _sprite;

		[SerializeField]
		bool _preserveAspect;

		[SerializeField]
		float _fillAmount = 1f;

		public virtual Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public bool preserveAspect
		{
			get { return _preserveAspect; }
			set { _preserveAspect = value; }
		}

		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : Graphic
	{
		[SerializeField]
		Texture _texture;

		[SerializeField]
		Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

		public virtual Texture texture
		{
			get { return _texture; }
			set { _texture = value; }
		}

		public Rect uvRect
		{
			get { return _uvRect; }
			set { _uvRect = value; }
		}
	}

	public class Text : Graphic
	{
		[SerializeField]
		string _text = "";

		[SerializeField]
		int _fontSize = 14;

		[SerializeField]
		FontStyle _fontStyle;

		[SerializeField]
		TextAnchor _alignment;

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public FontStyle fontStyle
		{
			get { return _fontStyle; }
			set { _fontStyle = value; }
		}

		public TextAnchor alignment
		{
			get { return _alignment; }
			set { _alignment = value; }
		}

		public virtual float preferredWidth
		{
			get
			{
				// Unlike Unity, which measures the glyphs of the assigned font, this estimates
				// half the font size per character of the longest line: 10 characters at size 14
				// give 70.
				int longest = 0;
				foreach (string line in _text.Split('\n'))
					longest = Mathf.Max(longest, line.Length);
				return longest * _fontSize * 0.5f;
			}
		}
	}
}
