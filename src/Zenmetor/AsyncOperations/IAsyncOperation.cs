using System;
using System.Collections;

namespace Zenmetor.AsyncOperations
{
	/// <summary>
	/// An operation that finishes later; enumerating it (e.g. yielding it from a coroutine) waits
	/// until it has finished.
	/// </summary>
	public interface IAsyncOperation : IEnumerable
	{
		bool isFinished { get; }

		/// <summary>
		/// Why the operation failed, or null.
		/// </summary>
		Exception exception { get; }

		void Cancel();
	}
}
