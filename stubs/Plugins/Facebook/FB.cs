// Stand-in for the Facebook SDK's FB (small working replacement): sign-in is not available here.
// Init completes, no one is ever logged in, and Login answers with an error.
using IFacebook;

public static class FB
{
	static bool mInitialized = false;

	public static bool IsInitialized { get { return mInitialized; } }

	/// <summary>
	/// Always false: nobody can sign in.
	/// </summary>
	public static bool IsLoggedIn { get { return false; } }

	public static string UserId { get { return string.Empty; } }
	public static string AccessToken { get { return string.Empty; } }

	/// <summary>
	/// Marks the SDK initialized and calls onInitComplete.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		mInitialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	/// <summary>
	/// Answers the callback with an error result: the user stays logged out.
	/// </summary>
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		if (callback != null) callback(new FBResult(string.Empty, "Facebook sign-in is not available"));
	}

	public static void Logout()
	{
	}
}
