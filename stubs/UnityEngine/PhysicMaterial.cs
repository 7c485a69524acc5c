// Stand-in for the Unity engine's PhysicMaterial: an asset a collider refers to; nothing is simulated.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}
	}
}
