// Stand-in for UnityEngine.TextAsset (the Unity engine is not rebuilt): the contents of a text or binary
// file loaded by Resources.Load.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			_bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			_bytes = bytes ?? new byte[0];
		}

		/// <summary>The file as UTF-8 text (a byte order mark is dropped).</summary>
		public string text
		{
			get
			{
				int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
			}
		}

		public byte[] bytes
		{
			get { return (byte[])_bytes.Clone(); }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
