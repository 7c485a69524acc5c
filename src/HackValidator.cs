using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

/// <summary>
/// Marks of the running code for the server's tamper check: the MD5 of the game's own assembly and
/// the MD5s of every loaded library, sent with the select-server message.
/// </summary>
public class HackValidator : SingletonPtr<HackValidator>
{
	private string _binValidtionMark;

	/// <summary>
	/// Lower-case hex MD5 of the game assembly file, worked out once.
	/// </summary>
	public string BinValidtionMark
	{
		get
		{
			if (_binValidtionMark == null)
			{
				_binValidtionMark = GetFileMD5(typeof(HackValidator).Assembly.Location);
			}
			return _binValidtionMark;
		}
	}

	/// <summary>
	/// MD5s of the loaded library files, ordered by file name; libraries with no file are left out.
	/// </summary>
	public static ArrayList GetDYLDList()
	{
		ArrayList paths = new ArrayList();
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
			{
				paths.Add(assembly.Location);
			}
		}
		paths.Sort(new FileNameComparer());

		ArrayList md5List = new ArrayList();
		foreach (string path in paths)
		{
			md5List.Add(GetFileMD5(path));
		}
		return md5List;
	}

	private static string GetFileMD5(string path)
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return string.Empty;
		}
		using (MD5 md5 = MD5.Create())
		using (FileStream stream = File.OpenRead(path))
		{
			return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
		}
	}

	private class FileNameComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return string.CompareOrdinal(Path.GetFileName((string)x), Path.GetFileName((string)y));
		}
	}
}
