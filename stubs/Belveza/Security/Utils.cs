// Stand-in for the maker's Belveza.Security: reversible encryption of stored passwords (connection
// profiles, repository settings read by ELOComServer.GetSetting). DPAPI is not available under
// Mono, so AES with a fixed application key is used; an encrypted value carries the "{AES}" prefix.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Belveza.Security
{
    public static class Utils
    {
        private const string Prefix = "{AES}";

        private static byte[] Key
        {
            get
            {
                using (var sha = SHA256.Create())
                    return sha.ComputeHash(Encoding.UTF8.GetBytes("Belveza.Security.Utils stored password key"));
            }
        }

        public static bool IsEncrypted(string value)
        {
            return !string.IsNullOrEmpty(value) && value.StartsWith(Prefix, StringComparison.Ordinal);
        }

        /// <summary>Gives "{AES}" + Base64(IV + cipher text); null and empty stay as they are.</summary>
        public static string EncryptPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return password;
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(password);
                        cs.Write(data, 0, data.Length);
                    }
                    return Prefix + Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>A value without the prefix is returned unchanged.</summary>
        public static string DecryptPassword(string value)
        {
            if (!IsEncrypted(value))
                return value;
            byte[] all = Convert.FromBase64String(value.Substring(Prefix.Length));
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, iv, iv.Length);
                aes.IV = iv;
                using (var ms = new MemoryStream(all, iv.Length, all.Length - iv.Length))
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(cs, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
