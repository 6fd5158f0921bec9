using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXRIRIX.Common.Utils
{
    // AES-CBC/PKCS7. A string key is hashed (SHA-256) into the AES key; without an explicit IV a
    // random one is written before the cipher text and read back from there.
    public static class EncryptionUtils
    {
        public static byte[] Encrypt(byte[] data, string key) => Encrypt(data, HashUtils.Sha256(key));

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var enc = aes.CreateEncryptor())
                {
                    var cipher = enc.TransformFinalBlock(data, 0, data.Length);
                    var result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return result;
                }
            }
        }

        public static byte[] Decrypt(byte[] data, string key, byte[] iv) => Decrypt(data, HashUtils.Sha256(key), iv);

        public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var offset = 0;
                if (iv == null)
                {
                    iv = new byte[aes.BlockSize / 8];
                    Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                    offset = iv.Length;
                }
                aes.IV = iv;
                using (var dec = aes.CreateDecryptor())
                    return dec.TransformFinalBlock(data, offset, data.Length - offset);
            }
        }

        public static string EncryptString(string text, string key) =>
            Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), key));

        // AES-ECB with the key's UTF-8 bytes as the AES key.
        public static string DecryptAesEcbBase64(string cipherBase64, string key)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Key = Encoding.UTF8.GetBytes(key);
                var data = Convert.FromBase64String(cipherBase64);
                using (var dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
