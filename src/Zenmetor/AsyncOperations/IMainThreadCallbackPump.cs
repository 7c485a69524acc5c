using System;

namespace Zenmetor.AsyncOperations
{
	/// <summary>
	/// Runs callbacks from any thread on the main thread.
	/// </summary>
	public interface IMainThreadCallbackPump
	{
		void CallOnMainThread(Action callback);
	}
}
