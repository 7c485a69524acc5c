// Stand-in for UnityEngine.Transform (the Unity engine is not rebuilt): position, rotation and scale
// relative to the parent, the parent/child hierarchy, and lookups of children by name or path.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> _children = new List<Transform>();
		internal Transform _parent;
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		/// <summary>World scale, as the product of the scales up the hierarchy.</summary>
		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
			return DivideScale(Quaternion.Inverse(_localRotation) * (p - _localPosition));
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = _localRotation * Vector3.Scale(_localScale, vector);
			return _parent == null ? v : _parent.TransformVector(v);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 v = _parent == null ? vector : _parent.InverseTransformVector(vector);
			return DivideScale(Quaternion.Inverse(_localRotation) * v);
		}

		Vector3 DivideScale(Vector3 v)
		{
			return new Vector3(
				_localScale.x == 0f ? 0f : v.x / _localScale.x,
				_localScale.y == 0f ? 0f : v.y / _localScale.y,
				_localScale.z == 0f ? 0f : v.z / _localScale.z);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
				_localRotation = _localRotation * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
				_localRotation = _localRotation * q;
			else
				rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>Moves this object under a new parent (null: a root); worldPositionStays keeps its place in the world.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent)
				return;
			for (Transform t = parent; t != null; t = t._parent)
				if (t == this)
				{
					Debug.LogError("SetParent: a transform can't be its own ancestor (" + name + ")");
					return;
				}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (_parent != null)
				RefList.Remove(_parent._children, this);
			else
				EngineHost.RemoveRoot(_gameObject);
			_parent = parent;
			if (parent != null)
			{
				parent._children.Add(this);
				if (parent._gameObject._inScene != _gameObject._inScene)
					EngineHost.SetInScene(_gameObject, parent._gameObject._inScene);
			}
			else if (_gameObject._inScene)
				EngineHost.AddRoot(_gameObject);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3(
					ps.x == 0f ? worldScale.x : worldScale.x / ps.x,
					ps.y == 0f ? worldScale.y : worldScale.y / ps.y,
					ps.z == 0f ? worldScale.z : worldScale.z / ps.z);
			}
			EngineHost.RefreshActivation(_gameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null)
					t = t._parent;
				return t;
			}
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index outside 0 to childCount-1 throws the list's ArgumentOutOfRangeException
			// here, while Unity throws a UnityException saying the child is out of bounds.
			return _children[index];
		}

		/// <summary>A child by name, or a descendant by a path such as "a/b" (inactive ones too).</summary>
		public Transform Find(string name)
		{
			if (name == null)
				return null;
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in current._children)
				{
					if (child._gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		/// <summary>Old name of Find.</summary>
		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is in this stub, while Unity reorders root objects
			// among the scene's roots.
			if (_parent == null)
				return;
			RefList.Remove(_parent._children, this);
			if (index < 0)
				index = 0;
			if (index > _parent._children.Count)
				index = _parent._children.Count;
			_parent._children.Insert(index, this);
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToArray().GetEnumerator();
		}
	}
}
