// Stands in for UnityEngine.Transform: the hierarchy and plain position, rotation and scale values; the rotation's angles read from 0 to 360, as Unity gives them.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		Vector3 _localEulerAngles;

		public Vector3 localEulerAngles
		{
			get { return _localEulerAngles; }
			set { _localEulerAngles = new Vector3(Quaternion.Wrap(value.x), Quaternion.Wrap(value.y), Quaternion.Wrap(value.z)); }
		}

		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public Vector3 eulerAngles
		{
			// Adds parent and local angles axis by axis; Unity composes the rotations, so results
			// match only when both turn about one shared axis.
			get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
			set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles); }
			set { eulerAngles = value.eulerAngles; }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 d = Quaternion.Euler(-eulerAngles.x, -eulerAngles.y, -eulerAngles.z) * (p - position);
			return new Vector3(s.x == 0f ? 0f : d.x / s.x, s.y == 0f ? 0f : d.y / s.y, s.z == 0f ? 0f : d.z / s.z);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent)
				return;
			for (Transform t = parent; t != null; t = t._parent)
				if (t == this)
					return;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy;
			Vector3 world = position;
			if (_parent != null)
				_parent._children.Remove(this);
			else
				World.RemoveRoot(go);
			_parent = parent;
			if (parent != null)
				parent._children.Add(this);
			else
				World.AddRoot(go);
			// Only position is kept; Unity with worldPositionStays also keeps the world rotation
			// and scale.
			if (worldPositionStays)
				position = world;
			World.ActiveChanged(go, was);
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public int GetSiblingIndex()
		{
			return _parent == null ? World.RootIndex(gameObject) : _parent._children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A root object is left where it is, whereas Unity reorders it among the scene's
			// roots.
			if (_parent == null)
				return;
			_parent._children.Remove(this);
			if (index < 0)
				index = 0;
			if (index > _parent._children.Count)
				index = _parent._children.Count;
			_parent._children.Insert(index, this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._children)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToArray().GetEnumerator();
		}
	}
}
