// Stand-in for the Unity engine's LineRenderer: keeps its points, widths and colours.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Stores exactly two points and both widths. An index outside 0..1 throws, and nothing is
	/// rendered.
	/// </summary>
	public class LineRenderer : Renderer
	{
		private Vector3[] _positions = new Vector3[2];

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;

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

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}
}
