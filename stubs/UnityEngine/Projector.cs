// Stand-in for the Unity engine's Projector: keeps its frustum settings and material; projects nothing.
namespace UnityEngine
{
	public class Projector : Behaviour
	{
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
		public float fieldOfView { get; set; } = 60f;
		public Material material { get; set; }
	}
}
