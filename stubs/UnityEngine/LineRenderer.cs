// Stand-in for the Unity engine's LineRenderer: keeps its points, widths and colours.
using System;

namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		private Vector3[] _positions = new Vector3[2];

		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get { return _positions.Length; }
			set { Array.Resize(ref _positions, Math.Max(0, value)); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= _positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!");
			_positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= _positions.Length) throw new IndexOutOfRangeException("LineRenderer.GetPosition index out of bounds!");
			return _positions[index];
		}

		public void SetPositions(Vector3[] positions)
		{
			_positions = positions != null ? (Vector3[])positions.Clone() : new Vector3[0];
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}
}
