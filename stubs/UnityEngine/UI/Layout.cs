// Stands in for Unity's UI layout components: values are kept, nothing is laid out.
namespace UnityEngine
{
	/// <summary>
	/// Only the four sides are kept; Unity's RectOffset also has horizontal and vertical sums and a
	/// four-argument constructor, which this stub lacks.
	/// </summary>
	[System.Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}
}

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : MonoBehaviour
	{
		[SerializeField]
		RectOffset _padding = new RectOffset();

		[SerializeField]
		TextAnchor _childAlignment;

		public RectOffset padding
		{
			get { return _padding; }
			set { _padding = value; }
		}

		public TextAnchor childAlignment
		{
			get { return _childAlignment; }
			set { _childAlignment = value; }
		}
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField]
		Vector2 _cellSize = new Vector2(100f, 100f);

		[SerializeField]
		Vector2 _spacing;

		[SerializeField]
		int _constraintCount = 2;

		public Vector2 cellSize
		{
			get { return _cellSize; }
			set { _cellSize = value; }
		}

		public Vector2 spacing
		{
			get { return _spacing; }
			set { _spacing = value; }
		}

		public int constraintCount
		{
			get { return _constraintCount; }
			set { _constraintCount = Mathf.Max(1, value); }
		}
	}

	public class LayoutElement : MonoBehaviour
	{
		public virtual float minHeight { get; set; } = -1f;
		public virtual float preferredHeight { get; set; } = -1f;
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}

	public class ContentSizeFitter : MonoBehaviour
	{
	}

	public class Outline : MonoBehaviour
	{
	}

	public class GraphicRaycaster : MonoBehaviour
	{
	}

	public class CanvasScaler : MonoBehaviour
	{
		[SerializeField]
		Vector2 _referenceResolution = new Vector2(800f, 600f);

		public Vector2 referenceResolution
		{
			get { return _referenceResolution; }
			set { _referenceResolution = value; }
		}
	}
}
