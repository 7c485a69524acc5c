// Stand-in for NGUI's NGUIText (small working replacement): measures and wraps label text with
// a plain metric, half the font size for narrow characters and the full size for wide ones.
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public static int fontSize = 16;
	public static float spacingX = 0f;
	public static float spacingY = 0f;
	public static int maxLines = 0;
	public static float rectWidth = 1000000f;
	public static float rectHeight = 1000000f;
	public static bool encoding = true;

	/// <summary>
	/// Width of one character: wide (CJK, full-width) ones take the whole font size.
	/// </summary>
	public static float GetGlyphWidth(char ch)
	{
		if (ch >= 0x1100 && (ch <= 0x115F || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3) ||
			(ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFE30 && ch <= 0xFE4F) || (ch >= 0xFF00 && ch <= 0xFF60) ||
			(ch >= 0xFFE0 && ch <= 0xFFE6)))
			return fontSize;
		return Mathf.Ceil(fontSize * 0.5f);
	}

	/// <summary>
	/// Length of an encoding symbol ([rrggbb], [rrggbbaa], [-], [b], [/b], [i], [/i], [u], [/u],
	/// [s], [/s], [c], [/c]) starting at index, or 0 when none starts there.
	/// </summary>
	public static int ParseSymbol(string text, int index)
	{
		if (!encoding || index >= text.Length || text[index] != '[') return 0;
		int close = text.IndexOf(']', index);
		if (close < 0) return 0;
		string inner = text.Substring(index + 1, close - index - 1);
		switch (inner)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u":
			case "s": case "/s": case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup":
				return close - index + 1;
		}
		if (inner.Length == 6 || inner.Length == 8)
		{
			foreach (char c in inner)
				if (!System.Uri.IsHexDigit(c)) return 0;
			return close - index + 1;
		}
		return 0;
	}

	static float LineWidth(string line)
	{
		float w = 0f;
		int count = 0;
		for (int i = 0; i < line.Length; ++i)
		{
			int sym = ParseSymbol(line, i);
			if (sym > 0) { i += sym - 1; continue; }
			w += GetGlyphWidth(line[i]);
			++count;
		}
		if (count > 1) w += spacingX * (count - 1);
		return w;
	}

	/// <summary>
	/// Size of the text as printed with the current settings: the widest line by the lines' height.
	/// </summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
		string[] lines = text.Split('\n');
		float w = 0f;
		foreach (string line in lines) w = Mathf.Max(w, LineWidth(line));
		float h = lines.Length * fontSize + (lines.Length - 1) * spacingY;
		return new Vector2(w, h);
	}

	public static bool WrapText(string text, out string finalText)
	{
		return WrapText(text, out finalText, false);
	}

	/// <summary>
	/// Breaks the text into lines no wider than rectWidth, at most maxLines of them (0: no limit)
	/// and no taller than rectHeight. finalText holds what fits; returns false if some was cut.
	/// </summary>
	public static bool WrapText(string text, out string finalText, bool keepCharCount)
	{
		finalText = string.Empty;
		if (string.IsNullOrEmpty(text)) return true;
		int lineLimit = maxLines > 0 ? maxLines : int.MaxValue;
		if (fontSize > 0)
		{
			int byHeight = Mathf.FloorToInt((rectHeight + spacingY) / (fontSize + spacingY));
			lineLimit = Mathf.Min(lineLimit, Mathf.Max(byHeight, 1));
		}

		StringBuilder sb = new StringBuilder();
		int lines = 1;
		float x = 0f;
		int lastSpace = -1;
		bool fits = true;
		int i = 0;
		for (; i < text.Length; ++i)
		{
			char ch = text[i];
			int sym = ParseSymbol(text, i);
			if (sym > 0)
			{
				sb.Append(text, i, sym);
				i += sym - 1;
				continue;
			}
			if (ch == '\n')
			{
				if (lines >= lineLimit) { fits = false; break; }
				sb.Append(ch);
				++lines;
				x = 0f;
				lastSpace = -1;
				continue;
			}
			float gw = GetGlyphWidth(ch) + (x > 0f ? spacingX : 0f);
			if (x + gw > rectWidth && x > 0f)
			{
				if (lines >= lineLimit) { fits = false; break; }
				if (ch == ' ')
				{
					sb.Append('\n');
					++lines;
					x = 0f;
					lastSpace = -1;
					continue;
				}
				if (lastSpace >= 0)
				{
					string tail = sb.ToString(lastSpace + 1, sb.Length - lastSpace - 1);
					sb.Length = lastSpace;
					sb.Append('\n');
					sb.Append(tail);
					x = LineWidth(tail);
				}
				else
				{
					sb.Append('\n');
					x = 0f;
				}
				++lines;
				lastSpace = -1;
				gw = GetGlyphWidth(ch) + (x > 0f ? spacingX : 0f);
			}
			else if (x + gw > rectWidth)
			{
				fits = false;
				break;
			}
			if (ch == ' ') lastSpace = sb.Length;
			sb.Append(ch);
			x += gw;
		}
		finalText = sb.ToString();
		return fits && i >= text.Length;
	}
}
