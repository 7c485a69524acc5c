// Stand-in for UnityEngine.WWWForm (the Unity engine is not rebuilt): form fields for a POST made by WWW,
// sent url-encoded, or as multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Collects fields as UTF-8 bytes; headers and data both follow _multipart, giving either
	/// name=value pairs escaped and joined by '&amp;', or parts each opened by the per-form random
	/// boundary and closed by a final one.
	/// </summary>
	public class WWWForm
	{
		sealed class Field
		{
			internal string Name;
			internal byte[] Data;
			internal string FileName;
			internal string MimeType;
		}

		readonly List<Field> _fields = new List<Field>();
		readonly string _boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
		bool _multipart;

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new Field { Name = fieldName, Data = Encoding.UTF8.GetBytes(value ?? "") });
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!_multipart)
				{
					StringBuilder sb = new StringBuilder();
					foreach (Field f in _fields)
					{
						if (sb.Length > 0)
							sb.Append('&');
						sb.Append(Uri.EscapeDataString(f.Name)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.Data)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				foreach (Field f in _fields)
				{
					string head = "--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Name + "\"";
					if (f.FileName != null)
						head += "; filename=\"" + f.FileName + "\"\r\nContent-Type: " + f.MimeType;
					else
						head += "\r\nContent-Type: text/plain; charset=utf-8";
					head += "\r\n\r\n";
					byte[] h = Encoding.UTF8.GetBytes(head);
					ms.Write(h, 0, h.Length);
					ms.Write(f.Data, 0, f.Data.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
