/*
 * String helpers: joining pieces, dropping characters outside the basic plane (surrogate pairs,
 * which the game's fonts cannot draw), and decoding UTF-8 bytes.
 */
using System.Text;

public static class StringUtils
{
	public static string Concat(params string[] parts)
	{
		return string.Concat(parts);
	}

	public static string StripUnicodeSurrogates(string value)
	{
		if (value == null)
			return null;
		StringBuilder result = new StringBuilder(value.Length);
		foreach (char c in value)
		{
			if (!char.IsSurrogate(c))
				result.Append(c);
		}
		return result.ToString();
	}

	public static string FromBytes(byte[] bytes)
	{
		return bytes != null ? Encoding.UTF8.GetString(bytes) : string.Empty;
	}
}
