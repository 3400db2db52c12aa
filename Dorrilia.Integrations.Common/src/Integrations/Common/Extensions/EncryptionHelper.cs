/*
 * Turns bytes or UTF-8 strings into Base64 AES cipher text and back. Encrypt writes a fresh IV
 * ahead of the cipher text in one stream. Decrypt reads one block's worth of bytes back as the IV
 * and decrypts the rest, so both methods depend on that layout and on the same static Key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dorrilia.Integrations.Common.Extensions
{
    /// <summary>
    /// Encrypts values kept in settings files and workbooks: AES with a fixed key, a random IV in front of the cipher text,
    /// Base64. Null stays null.
    /// </summary>
    public static class EncryptionHelper
    {
        /// <summary>
        /// SHA-256 yields 32 bytes, so Aes runs with a 256-bit key; the key is computed once, when
        /// the class is first used.
        /// </summary>
        private static readonly byte[] Key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("Dorrilia.Integrations.Common.EncryptionHelper"));

        public static string Encrypt(byte[] value)
        {
            if (value == null)
            {
                return null;
            }

            using (var aes = Aes.Create())
            using (var output = new MemoryStream())
            {
                aes.Key = Key;
                // The IV is written unencrypted and first, which is where Decrypt looks for it.
                output.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream flushes the final padded block, so the output is read
                // only after this block closes.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(value, 0, value.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Encrypt(this string plainText) => plainText == null ? null : Encrypt(Encoding.UTF8.GetBytes(plainText));

        public static byte[] Decrypt(string encryptedString)
        {
            if (encryptedString == null)
            {
                return null;
            }

            var data = Convert.FromBase64String(encryptedString);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // Aes has a 128-bit block size, so the first 16 bytes of the decoded data are
                // taken as the IV.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        public static string DecryptToString(this string encryptedString)
        {
            var value = Decrypt(encryptedString);
            return value == null ? null : Encoding.UTF8.GetString(value);
        }
    }
}
