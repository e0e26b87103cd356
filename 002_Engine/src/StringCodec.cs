using System;

public class StringCodec
{
    public static string GetMd5Hash(string s)
    {
        byte[] asciibytes = System.Text.Encoding.Unicode.GetBytes(s);

        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] hashbytes = md5.ComputeHash(asciibytes);

        return System.BitConverter.ToString(hashbytes).Replace(Localization.Messages.HashSeparator(), string.Empty);
    }

    public static string EncodeBase64(string sToEncrypt)
    {
        byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);
        string tmp = Base64Codec.Encode(utf8Bytes);
        return tmp;
    }

    public static string DecodeBase64(string sToDecrypt)
    {
        byte[] utf8Bytes = Base64Codec.Decode(sToDecrypt);
        string res = System.Text.Encoding.UTF8.GetString(utf8Bytes);
        return res;
    }
}
