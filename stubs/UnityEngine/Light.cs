// Stand-in for the Unity engine's Light: keeps its type and intensity; lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public float intensity { get; set; } = 1f;
	}
}
