// Stands in for Unity's asset types: Sprite, Texture, Texture2D, Material, Shader, Mesh, RuntimeAnimatorController.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public virtual int width { get { return _width; } set { _width = value; } }
		public virtual int height { get { return _height; } set { _height = value; } }
	}

	public class Texture2D : Texture
	{
		byte[] _data;
		Color[] _pixels;

		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || !UnityStandIn.ImageSize.TryRead(data, out _width, out _height))
				return false;
			_data = data;
			return true;
		}

		/// <summary>
		/// Unlike Unity, LoadImage decodes no pixels here, so before SetPixels this gives default
		/// colors.
		/// </summary>
		public Color[] GetPixels()
		{
			return _pixels ?? new Color[_width * _height];
		}

		public void SetPixels(Color[] pixels)
		{
			_pixels = pixels;
		}

		public bool Resize(int width, int height)
		{
			_width = width;
			_height = height;
			_pixels = null;
			return true;
		}

		public void Apply()
		{
		}

		/// <summary>
		/// Returns the loaded bytes as they are, where Unity encodes the pixels.
		/// </summary>
		public byte[] EncodeToJPG()
		{
			return _data ?? new byte[0];
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never null here, unlike Unity for an unknown name.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

		public Texture mainTexture { get; set; }
		public Shader shader { get; set; }

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			shader = source.shader;
			_vectors = new Dictionary<string, Vector4>(source._vectors);
		}

		public void SetVector(string name, Vector4 value)
		{
			_vectors[name] = value;
		}
	}

	public class Mesh : Object
	{
		readonly List<int[]> _indices = new List<int[]>();

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];

		public int subMeshCount
		{
			get { return _indices.Count; }
			set
			{
				while (_indices.Count < value)
					_indices.Add(new int[0]);
				if (_indices.Count > value)
					_indices.RemoveRange(value, _indices.Count - value);
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			_indices.Clear();
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
		{
			if (submesh >= subMeshCount)
				subMeshCount = submesh + 1;
			_indices[submesh] = indices;
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}
}
