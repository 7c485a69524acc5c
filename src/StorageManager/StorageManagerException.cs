using System;

namespace StorageManager
{
	/// <summary>
	/// A save could not be read or written: a bad save path or corrupted save records.
	/// </summary>
	public class StorageManagerException : Exception
	{
		public StorageManagerException(string message) : base(message) { }
	}
}
