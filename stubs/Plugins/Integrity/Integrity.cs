// Stand-in for the device integrity (jailbreak) check plug-in (not rebuilt): this platform has no
// jailbreak, so the device counts as trusted.
public static class Integrity
{
	public static bool IsTrusted()
	{
		return true;
	}
}
