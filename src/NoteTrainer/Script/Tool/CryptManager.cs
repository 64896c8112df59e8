/*
 * Encrypts and decrypts sheet text with AES using the same fixed key and IV on every call, turning
 * ciphertext into Base64 text and back. The same plaintext always gives the same output.
 * MusicSheet uses it to save and load charts.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class CryptManager
{
    // 게임 고정 키(32바이트)와 IV(16바이트)
    private const string KEY = "LordetraNoteTrainerSecretKey2021";
    private const string IV = "NoteTrainerIV16!";

    public static string Encrypt(string data)
    {
        // UTF-8 bytes, then AES, then Base64.
        return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(data), true));
    }

    public static string Decrypt(string data)
    {
        // Invalid Base64 or ciphertext produced with a different key throws instead of returning
        // text.
        return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(data), false));
    }

    private static byte[] Transform(byte[] bytes, bool isEncrypt)
    {
        // A new Aes object is created and disposed on each call.
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(KEY);
            aes.IV = Encoding.UTF8.GetBytes(IV);
            using (ICryptoTransform crypt = isEncrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
            {
                return crypt.TransformFinalBlock(bytes, 0, bytes.Length);
            }
        }
    }
}
