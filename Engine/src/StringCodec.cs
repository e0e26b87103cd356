/*
 * Static string helpers: an MD5 hex digest and a Base64 round trip over UTF-8 text.
 */
using System;

public class StringCodec
{
    public static string GetMd5Hash(string s)
    {
        // Encoding.Unicode is UTF-16 little-endian, so the digest differs from an MD5 of the same
        // text taken over UTF-8 bytes.
        byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(s);

        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] hashbytes = md5.ComputeHash(unicodeBytes);

        // BitConverter.ToString gives uppercase hex pairs joined by hyphens, and every occurrence
        // of the HashSeparator string is then removed from that text.
        return System.BitConverter.ToString(hashbytes).Replace(Localization.Messages.HashSeparator(), string.Empty);
    }

    public static string EncodeBase64(string text)
    {
        byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(text);
        return Base64Codec.Encode(utf8Bytes);
    }

    /// <summary>
    /// Reverses EncodeBase64, so DecodeBase64(EncodeBase64(s)) returns s for any string.
    /// </summary>
    public static string DecodeBase64(string text)
    {
        byte[] utf8Bytes = Base64Codec.Decode(text);
        return System.Text.Encoding.UTF8.GetString(utf8Bytes);
    }
}
