// Stand-in for the Unity engine's Rigidbody: the game only looks the component up; nothing is simulated.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
