using System;
using System.Security.Cryptography;
using System.Text;

namespace Cryptography
{
    /// <summary>
    /// Symmetric encryption of texts such as passwords and login tokens. The same text always
    /// gives the same bytes, so stored values can be compared with a freshly encrypted one.
    /// </summary>
    public static class Crypto
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Cryptography.Crypto.Key"));
        private static readonly byte[] IV = MD5.HashData(Encoding.UTF8.GetBytes("Cryptography.Crypto.IV"));

        public static byte[] Encrypt(string text)
        {
            using Aes aes = Aes.Create();
            aes.Key = Key;
            return aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV);
        }

        public static string Decrypt(byte[] values)
        {
            using Aes aes = Aes.Create();
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(values, IV));
        }
    }

    /// <summary>
    /// Encrypts texts kept in the database (connection strings, SMTP passwords) to Base64 and back.
    /// </summary>
    public static class CryptoAndDecrypto
    {
        public static string Encrypt(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Convert.ToBase64String(Crypto.Encrypt(text));
        }

        public static string Decrypt(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Crypto.Decrypt(Convert.FromBase64String(text));
        }
    }
}
