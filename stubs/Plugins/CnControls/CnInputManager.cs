// Stand-in for CN Controls' CnInputManager: the game only imports the CnControls namespace.
namespace CnControls
{
	public static class CnInputManager
	{
	}
}
