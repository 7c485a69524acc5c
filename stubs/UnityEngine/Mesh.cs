// Stand-in for the Unity engine's Mesh: vertex data kept in memory; bounds are recalculated from the
// vertices and CombineMeshes joins meshes for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private List<int[]> _subMeshes = new List<int[]> { new int[0] };

		/// <summary>
		/// These attribute arrays are stored and returned by reference, so changing an element of
		/// the returned array changes the mesh; Unity returns a fresh copy on each read.
		/// </summary>
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public Bounds bounds { get; set; }

		public Mesh()
		{
			name = string.Empty;
		}

		/// <summary>Setting vertices recalculates the bounds, as Unity does.</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int subMeshCount
		{
			get { return _subMeshes.Count; }
			set
			{
				int count = Math.Max(1, value);
				while (_subMeshes.Count < count) _subMeshes.Add(new int[0]);
				while (_subMeshes.Count > count) _subMeshes.RemoveAt(_subMeshes.Count - 1);
			}
		}

		/// <summary>All submeshes' triangles, one after the other; setting makes one submesh.</summary>
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in _subMeshes) all.AddRange(sub);
				return all.ToArray();
			}
			// Assigning triangles here leaves bounds unchanged, unlike Unity, where assigning
			// triangles recalculates the bounds.
			set
			{
				CheckIndices(value);
				_subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
			}
		}

		private void CheckIndices(int[] indices)
		{
			if (indices == null) return;
			foreach (int index in indices)
			{
				if (index < 0 || index >= _vertices.Length)
					throw new UnityException("Mesh.triangles is out of bounds: the supplied triangle array references vertices beyond the vertex count.");
			}
		}

		public int[] GetTriangles(int submesh)
		{
			if (submesh < 0 || submesh >= _subMeshes.Count) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
			return (int[])_subMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= _subMeshes.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			CheckIndices(triangles);
			_subMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_subMeshes = new List<int[]> { new int[0] };
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			boneWeights = new BoneWeight[0];
			bindposes = new Matrix4x4[0];
			bounds = new Bounds();
		}

		/// <summary>
		/// keepVertexLayout is ignored in this stub, so both overloads clear identically; in Unity
		/// the argument decides whether the vertex attribute layout is kept.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			Clear();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			bounds = b;
		}

		/// <summary>A separate copy of all of this mesh's data.</summary>
		internal Mesh Copy()
		{
			Mesh copy = (Mesh)ShallowCopy();
			copy._vertices = (Vector3[])_vertices.Clone();
			copy._subMeshes = new List<int[]>();
			foreach (int[] sub in _subMeshes) copy._subMeshes.Add((int[])sub.Clone());
			return copy;
		}

		/// <summary>
		/// Joins the given meshes' submeshes into this mesh: into one submesh when mergeSubMeshes, else one
		/// submesh for each instance. With useMatrices each instance's vertices are moved by its transform.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector4> tans = new List<Vector4>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector2> uvs2 = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<BoneWeight> weights = new List<BoneWeight>();
			List<Matrix4x4> poses = new List<Matrix4x4>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			bool allNormals = true, allTangents = true, allUv = true, allUv2 = true, allColors = true, allWeights = true;
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Mesh m = ci.mesh;
				int baseIndex = verts.Count;
				int boneBase = poses.Count;
				Vector3[] mv = m._vertices;
				foreach (Vector3 v in mv) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				if (m.normals.Length == mv.Length) foreach (Vector3 n in m.normals) norms.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
				else allNormals = false;
				if (m.tangents.Length == mv.Length) tans.AddRange(m.tangents);
				else allTangents = false;
				if (m.uv.Length == mv.Length) uvs.AddRange(m.uv);
				else allUv = false;
				if (m.uv2.Length == mv.Length) uvs2.AddRange(m.uv2);
				else allUv2 = false;
				if (m.colors.Length == mv.Length) cols.AddRange(m.colors);
				else allColors = false;
				if (m.boneWeights.Length == mv.Length)
				{
					foreach (BoneWeight w in m.boneWeights)
					{
						BoneWeight bw = w;
						bw.boneIndex0 += boneBase;
						bw.boneIndex1 += boneBase;
						bw.boneIndex2 += boneBase;
						bw.boneIndex3 += boneBase;
						weights.Add(bw);
					}
				}
				else allWeights = false;
				poses.AddRange(m.bindposes);
				int[] tris = m.GetTriangles(Mathf.Clamp(ci.subMeshIndex, 0, m.subMeshCount - 1));
				int[] shifted = new int[tris.Length];
				for (int i = 0; i < tris.Length; i++) shifted[i] = tris[i] + baseIndex;
				if (mergeSubMeshes) merged.AddRange(shifted);
				else subs.Add(shifted);
			}
			Clear();
			vertices = verts.ToArray();
			if (allNormals) normals = norms.ToArray();
			if (allTangents) tangents = tans.ToArray();
			if (allUv) uv = uvs.ToArray();
			if (allUv2) uv2 = uvs2.ToArray();
			if (allColors) colors = cols.ToArray();
			if (allWeights) boneWeights = weights.ToArray();
			bindposes = poses.ToArray();
			if (mergeSubMeshes) _subMeshes = new List<int[]> { merged.ToArray() };
			else _subMeshes = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
		}
	}
}
