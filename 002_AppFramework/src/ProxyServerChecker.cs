/*
 * Stateless helpers for checking, joining and cleaning strings, plus a reader of NUL-terminated
 * UTF-8 text in unmanaged memory. Each method works on its arguments alone; only
 * NormalizeLineEndings calls another method, ReplaceLineBreaks. Several methods accept null text
 * and answer with a blank, empty or unchanged result. The join methods instead throw
 * ArgumentNullException for a null value list.
 */
using System;
using System.Collections.Generic;
using System.Text;

[MarkerAttribute]
public static class ProxyServerChecker
{
	[MarkerAttribute]
	public static bool IsBlank(string value)
	{
		// Null, empty and all-whitespace strings count as blank; the first non-whitespace
		// character returns false.
		if (value != null)
		{
			for (int i = 0; i < value.Length; i++)
			{
				if (!char.IsWhiteSpace(value[i]))
				{
					return false;
				}
			}
		}
		return true;
	}

	public static string JoinValues(string separator, params object[] values)
	{
		if (values == null)
		{
			throw new ArgumentNullException("values");
		}
		// A null first value empties the whole result, e.g. (",", null, "a") gives ""; later nulls
		// only leave an empty slot, so (",", "a", null, "b") gives "a,,b".
		if (values.Length == 0 || values[0] == null)
		{
			return string.Empty;
		}
		if (separator == null)
		{
			separator = string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		string text = values[0].ToString();
		if (text != null)
		{
			stringBuilder.Append(text);
		}
		for (int i = 1; i < values.Length; i++)
		{
			stringBuilder.Append(separator);
			if (values[i] != null)
			{
				text = values[i].ToString();
				if (text != null)
				{
					stringBuilder.Append(text);
				}
			}
		}
		return stringBuilder.ToString();
	}

	public static string JoinItems<T>(string separator, IEnumerable<T> values)
	{
		if (values == null)
		{
			throw new ArgumentNullException("values");
		}
		if (separator == null)
		{
			separator = string.Empty;
		}
		using IEnumerator<T> enumerator = values.GetEnumerator();
		// An empty sequence gives an empty string; unlike JoinValues, a null first item only
		// leaves its slot empty, so (",", [null, "a"]) gives ",a".
		if (!enumerator.MoveNext())
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		if (enumerator.Current != null)
		{
			T current = enumerator.Current;
			string text = current.ToString();
			if (text != null)
			{
				stringBuilder.Append(text);
			}
		}
		while (enumerator.MoveNext())
		{
			stringBuilder.Append(separator);
			if (enumerator.Current == null)
			{
				continue;
			}
			T next = enumerator.Current;
			string nextText = next.ToString();
			if (nextText != null)
			{
				stringBuilder.Append(nextText);
			}
		}
		return stringBuilder.ToString();
	}

	public static unsafe string PtrToStringUtf8(IntPtr pointer)
	{
		if (pointer != IntPtr.Zero)
		{
			byte* start = (byte*)(void*)pointer;
			byte* end;
			// Walks forward to the first zero byte, so the pointer must reference a NUL-terminated
			// buffer.
			for (end = start; *end != 0; end = (byte*)((nint)end + 1))
			{
			}
			int length = (int)(end - start);
			// Only the bytes before the terminator are decoded, as UTF-8.
			return new string((sbyte*)start, 0, length, Encoding.UTF8);
		}
		return null;
	}

	public static bool ContainsChar(char value, char[] candidates)
	{
		foreach (char c in candidates)
		{
			if (value == c)
			{
				return true;
			}
		}
		return false;
	}

	[MarkerAttribute]
	public static string NormalizeLineEndings(string text)
	{
		// The pattern is a backslash followed by n as two characters, not a newline, so the text
		// a, backslash, n, b becomes a and b on separate lines.
		return ProxyServerChecker.ReplaceLineBreaks(text, "\\n");
	}

	[MarkerAttribute]
	public static string ReplaceLineBreaks(string text, string lineBreak)
	{
		// Null or empty text is returned unchanged without lineBreak being used.
		if (!string.IsNullOrEmpty(text))
		{
			return text.Replace(lineBreak, Environment.NewLine);
		}
		return text;
	}

	[MarkerAttribute]
	public static string TakeVisibleChars(string text, int maxCount)
	{
		if (text != null)
		{
			StringBuilder stringBuilder = new StringBuilder(text.Length);
			int i = 0;
			int count = 0;
			for (; i < text.Length; i++)
			{
				// maxCount caps the characters kept, not those scanned: control characters are
				// skipped without counting, so ("a\tbc", 2) gives "ab", and a maxCount of zero or
				// less gives "".
				if (count >= maxCount)
				{
					break;
				}
				if (!char.IsControl(text, i))
				{
					stringBuilder.Append(text, i, 1);
					count++;
				}
			}
			return stringBuilder.ToString();
		}
		return string.Empty;
	}

	[MarkerAttribute]
	public static bool IsGuid(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return false;
		}
		bool result = false;
		// Validity is decided by whether the Guid constructor throws; any exception means not a
		// Guid.
		try
		{
			new Guid(value);
			result = true;
		}
		catch
		{
		}
		return result;
	}
}
