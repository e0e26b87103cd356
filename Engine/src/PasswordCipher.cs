using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Password-based encryption of short texts (secrets in settings files, exported settings):
/// AES-256-CBC with a key drawn from the password by PBKDF2, and an HMAC so that a wrong password always fails.
/// Output: Base64 of salt(16) | iv(16) | ciphertext | hmac(32).
/// </summary>
public static class PasswordCipher
{
    private const int SaltSize = 16;
    private const int BlockSize = 16;
    private const int MacSize = 32;
    private const int Iterations = 10000;

    public static string Encrypt(string plainText, string password)
    {
        byte[] salt = new byte[SaltSize];
        byte[] iv = new byte[BlockSize];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(salt);
            rng.GetBytes(iv);
        }
        byte[] encKey, macKey;
        DeriveKeys(password, salt, out encKey, out macKey);

        byte[] cipher;
        using (var aes = Aes.Create())
        using (var encryptor = aes.CreateEncryptor(encKey, iv))
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }

        using (var ms = new MemoryStream())
        {
            ms.Write(salt, 0, salt.Length);
            ms.Write(iv, 0, iv.Length);
            ms.Write(cipher, 0, cipher.Length);
            byte[] body = ms.ToArray();
            byte[] mac = ComputeMac(macKey, body);
            ms.Write(mac, 0, mac.Length);
            return Convert.ToBase64String(ms.ToArray());
        }
    }

    /// <summary>
    /// Decrypts what Encrypt made with the same password; throws CryptographicException for a wrong password
    /// or damaged data, FormatException for a text that is not Base64.
    /// </summary>
    public static string Decrypt(string cipherText, string password)
    {
        byte[] data = Convert.FromBase64String(cipherText);
        if (data.Length < SaltSize + BlockSize * 2 + MacSize)
            throw new CryptographicException("The data is not encrypted with this cipher.");

        byte[] salt = new byte[SaltSize];
        byte[] iv = new byte[BlockSize];
        Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
        Buffer.BlockCopy(data, SaltSize, iv, 0, BlockSize);
        byte[] encKey, macKey;
        DeriveKeys(password, salt, out encKey, out macKey);

        int bodyLength = data.Length - MacSize;
        byte[] body = new byte[bodyLength];
        Buffer.BlockCopy(data, 0, body, 0, bodyLength);
        byte[] expected = ComputeMac(macKey, body);
        int diff = 0;
        for (int i = 0; i < MacSize; i++)
            diff |= expected[i] ^ data[bodyLength + i];
        if (diff != 0)
            throw new CryptographicException("The password is wrong or the data is damaged.");

        using (var aes = Aes.Create())
        using (var decryptor = aes.CreateDecryptor(encKey, iv))
        {
            int offset = SaltSize + BlockSize;
            byte[] plain = decryptor.TransformFinalBlock(data, offset, bodyLength - offset);
            return Encoding.UTF8.GetString(plain);
        }
    }

    private static void DeriveKeys(string password, byte[] salt, out byte[] encKey, out byte[] macKey)
    {
        using (var kdf = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Iterations))
        {
            encKey = kdf.GetBytes(32);
            macKey = kdf.GetBytes(32);
        }
    }

    private static byte[] ComputeMac(byte[] key, byte[] data)
    {
        using (var hmac = new HMACSHA256(key))
        {
            return hmac.ComputeHash(data);
        }
    }
}
