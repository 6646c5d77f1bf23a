/*
 * Encrypts and decrypts streams with AES, deriving the key and IV from the key text by PBKDF2 with
 * a fixed salt, so the same text always gives the same pair. Encrypt writes a fixed marker before
 * the data; Decrypt reads it back first and throws if it differs.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES 加解密, key 和 iv 由 Key 派生; 两个方法都不关闭传入的流
/// </summary>
public class SaveLoadManagerEncrypter
{
    public string Key = "yourDefaultKey";

    private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SaltTextGoesHere");
    // Written encrypted before the data, so a wrong key always fails the check below.
    private static readonly byte[] Magic = Encoding.ASCII.GetBytes("NovaSave");

    protected void Encrypt(Stream input, Stream output, string key)
    {
        using (Aes aes = CreateAes(key))
        using (CryptoStream cs = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write, true))
        {
            cs.Write(Magic);
            input.CopyTo(cs);
        }
    }

    protected void Decrypt(Stream input, Stream output, string key)
    {
        using (Aes aes = CreateAes(key))
        using (CryptoStream cs = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read, true))
        {
            byte[] head = new byte[Magic.Length];
            cs.ReadExactly(head);
            if (!head.AsSpan().SequenceEqual(Magic))
                throw new CryptographicException("Wrong key");
            cs.CopyTo(output);
        }
    }

    private static Aes CreateAes(string key)
    {
        // 48 bytes: the first 32 become the AES-256 key and the last 16 the IV.
        byte[] bytes = Rfc2898DeriveBytes.Pbkdf2(key, Salt, 1000, HashAlgorithmName.SHA256, 48);
        Aes aes = Aes.Create();
        aes.Key = bytes[..32];
        aes.IV = bytes[32..];
        return aes;
    }
}
