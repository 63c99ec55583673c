/*
 * Reads the media type out of an HTTP Content-Type header, so the online client can tell a
 * binary reply (application/octet-stream) from a JSON one.
 */
public static class HttpContentType
{
	/// <summary>
	/// The media type without its parameters, trimmed and in lower case: "Application/Octet-Stream;
	/// charset=x" gives "application/octet-stream". A missing header gives an empty string.
	/// </summary>
	public static string ParseContentTypeHeader(string header)
	{
		if (string.IsNullOrEmpty(header))
		{
			return string.Empty;
		}
		int separator = header.IndexOf(';');
		string mediaType = separator >= 0 ? header.Substring(0, separator) : header;
		return mediaType.Trim().ToLowerInvariant();
	}
}
