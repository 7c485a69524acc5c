// Stand-in for UnityEngine.SystemInfo (the Unity engine is not rebuilt): facts about this machine;
// deviceUniqueIdentifier is a hash of a stable machine id, the same on every run.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string s_deviceId;

		/// <summary>40 hex digits: SHA-1 of /etc/machine-id (or the machine and user name).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_deviceId == null)
				{
					string seed = null;
					try
					{
						if (File.Exists("/etc/machine-id"))
							seed = File.ReadAllText("/etc/machine-id").Trim();
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
					if (string.IsNullOrEmpty(seed))
						seed = Environment.MachineName + "/" + Environment.UserName;
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
					s_deviceId = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_deviceId;
			}
		}

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		/// <summary>Render textures are plain objects here, so they are always available.</summary>
		public static bool supportsRenderTextures
		{
			get { return true; }
		}
	}
}
