// Stand-in for the Unity engine's Light: keeps its type, colour, intensity and range; lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = new Color(1f, 0.957f, 0.839f, 1f);
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; } = LightShadows.None;
		public float shadowStrength { get; set; } = 1f;
		public Texture cookie { get; set; }
		public int cullingMask { get; set; } = -1;
	}
}
