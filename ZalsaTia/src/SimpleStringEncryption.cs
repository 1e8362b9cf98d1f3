/*
 * Turns a string into Base64 text and back with AES, keyed by the SHA-256 hash of a key string.
 * Encrypt puts a fresh IV in front of the cipher text; Decrypt splits at the IV length, so both
 * sides need the same key string and the default mode and padding that Aes.Create gives. A null
 * plain text is encrypted as the empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalsaTia
{
    /// <summary>
    /// Encrypts the signing secrets kept in the registry: AES with a key derived from the given
    /// key string, a fresh IV in front of the cipher text, all as Base64.
    /// </summary>
    public static class SimpleStringEncryption
    {
        public static string Encrypt(string plainText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream is disposed before ms.ToArray runs, which writes the last
                    // padded block: a 5-byte text pads to 16 bytes, so the buffer holds 16 IV
                    // bytes plus 16, which is 32 bytes or 44 Base64 characters.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText ?? "");
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                // BlockSize is 128 bits for AES, so the first 16 bytes are the IV and the rest is
                // cipher text.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// SHA-256 gives 32 bytes for a key string of any length, which sets a 256-bit AES key.
        /// </summary>
        private static byte[] DeriveKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }
    }
}
