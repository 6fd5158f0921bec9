/*
 * Encrypts and decrypts objects with Triple DES in ECB mode with PKCS7 padding, using XmlHelper
 * for the XML step and UTF-8 for the bytes. Every entry point checks that the key is exactly
 * SymmetricKeyLength bytes before touching the cipher, so a 16-byte key, which TripleDES itself
 * would accept, is refused here.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Altatec.TransactionIM.Client.Common.Cryptography
{
    public static class SymmetricCipher
    {
        public const int SymmetricKeyLength = 24; // TDES symmetric key has to be 192 bits, that is 24 bytes

        /// <summary>
        /// Checks run in this order: empty data, missing key, wrong key length, and each throws
        /// before any decryption. A wrong key usually fails the padding check and throws
        /// CryptographicException. Bytes that decrypt but are not valid XML for T come back as null
        /// from XmlHelper.
        /// </summary>
        public static T DecryptUsingTripleDes<T>(byte[] encryptedData, byte[] key) where T : class
        {
            if (encryptedData == null || encryptedData.Length == 0)
                throw new ArgumentNullException("encryptedData");

            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");

            if (key.Length != SymmetricKeyLength)
                throw new ArgumentException(string.Format("Symmetric key must be of size {0}", SymmetricKeyLength));

            byte[] decryptedData;
            using (var cryptoProvider = new TripleDESCryptoServiceProvider())
            {
                cryptoProvider.Key = key;
                cryptoProvider.Mode = CipherMode.ECB;
                cryptoProvider.Padding = PaddingMode.PKCS7;
                decryptedData = cryptoProvider.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            }

            return BytesToObject<T>(decryptedData);
        }

        /// <summary>
        /// XmlHelper returns null when serialisation fails, and that null then surfaces as an
        /// ArgumentNullException for inputValue instead of the original error.
        /// </summary>
        public static byte[] EncryptUsingTripleDes<T>(T value, byte[] key) where T : class 
        {
            if (value == null)
                throw new ArgumentNullException("value");

            return EncryptUsingTripleDesFromString(XmlHelper.SerializeObjectToXmlString(value), key);
        }

        public static byte[] EncryptUsingTripleDesFromString(string inputValue, byte[] key)
        {
            if (string.IsNullOrEmpty(inputValue))
                throw new ArgumentNullException("inputValue");

            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");

            if (key.Length != SymmetricKeyLength)
                throw new ArgumentException(string.Format("Symmetric key must be of size {0}", SymmetricKeyLength));

            // For example, a 50-byte UTF-8 string is padded to 56 bytes, while a 48-byte string
            // gains a whole 8-byte block and also yields 56.
            var xmlBytes = new UTF8Encoding().GetBytes(inputValue);

            byte[] encryptedData;
            using (var cryptoProvider = new TripleDESCryptoServiceProvider())
            {
                cryptoProvider.Key = key;
                cryptoProvider.Mode = CipherMode.ECB;
                cryptoProvider.Padding = PaddingMode.PKCS7;

                encryptedData = cryptoProvider.CreateEncryptor().TransformFinalBlock(xmlBytes, 0, xmlBytes.Length);
                cryptoProvider.Clear();
            }

            return encryptedData;
        }

        private static T BytesToObject<T>(byte[] arrBytes) where T : class
        {
            if (arrBytes == null || arrBytes.Length == 0)
                throw new ArgumentNullException("arrBytes");

            return XmlHelper.DeserializeObjectFromXmlString<T>(new UTF8Encoding().GetString(arrBytes));
        }
    }
}
