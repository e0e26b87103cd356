using System;

/// <summary>
/// Base64 with the URL- and file-name-safe alphabet of RFC 4648 (no '/', '\' or padding), so that an encoded
/// name can be one segment of a cloud key and a local file name.
/// </summary>
public static class Base64Codec
{
    public static string Encode(byte[] data)
    {
        return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    /// <summary>
    /// Decodes a text that Encode made; throws FormatException for any other text.
    /// </summary>
    public static byte[] Decode(string text)
    {
        if (text == null || text.IndexOfAny(new[] { '+', '/', '=' }) >= 0)
            throw new FormatException("Not an encoded name: " + text);
        string standard = text.Replace('-', '+').Replace('_', '/');
        switch (standard.Length % 4)
        {
            case 2: standard += "=="; break;
            case 3: standard += "="; break;
        }
        byte[] data = Convert.FromBase64String(standard);
        if (Encode(data) != text)
            throw new FormatException("Not an encoded name: " + text);
        return data;
    }
}
