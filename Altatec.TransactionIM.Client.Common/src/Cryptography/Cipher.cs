/*
 * Bundles RSA and Triple DES helpers with XML serialisation. One RSACryptoServiceProvider, created
 * at type initialisation, supplies a key pair for the process: PublicKey is handed out, and the
 * private half is used only by DecryptUsingRsa. The Triple DES pair turns an object into UTF-8 XML
 * bytes and encrypts them, or decrypts and deserialises back into T. Both ends must use ECB mode
 * and PKCS7 padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Altatec.TransactionIM.Client.Common.Cryptography
{
    public static class Cipher
    {
        /// <summary>
        /// The false argument selects PKCS#1 v1.5 padding, so the input may be at most the modulus
        /// length in bytes minus 11; a 24-byte symmetric key fits.
        /// </summary>
        public static byte[] EncryptUsingRsa(byte[] dataToEncrypt, RSAParameters rsaKeyInfo)
        {
            byte[] encryptedData;
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider())
            {
                rsaCryptoServiceProvider.ImportParameters(rsaKeyInfo);
                encryptedData = rsaCryptoServiceProvider.Encrypt(dataToEncrypt, false);
            }
            return encryptedData;
        }

        public static byte[] DecryptUsingRsa(byte[] dataToDecrypt)
        {
            byte[] decryptData;
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider())
            {
                rsaCryptoServiceProvider.ImportParameters(_privateKey);
                decryptData = rsaCryptoServiceProvider.Decrypt(dataToDecrypt, false);
            }
            return decryptData;
        }

        /// <summary>
        /// Unlike SymmetricCipher, this method makes no key length check; a key that TripleDES
        /// rejects throws when Key is assigned.
        /// </summary>
        public static T DecryptUsingTripleDes<T>(byte[] encryptedData, byte[] key)
        {
            if (encryptedData == null || encryptedData.Length == 0)
                throw new ArgumentNullException("encryptedData");

            byte[] decryptedData;
            using (var cryptoProvider = new TripleDESCryptoServiceProvider())
            {
                cryptoProvider.Key = key;
                cryptoProvider.Mode = CipherMode.ECB;
                // PKCS7 pads up to the 8-byte block. For example, 20 bytes of XML become 24 bytes
                // of ciphertext, and 16 bytes also become 24 because a full padding block is
                // added.
                cryptoProvider.Padding = PaddingMode.PKCS7;

                decryptedData = cryptoProvider.CreateDecryptor().TransformFinalBlock(encryptedData, 0,
                    encryptedData.Length);
            }

            return BytesToObject<T>(decryptedData);
        }


        public static byte[] EncryptUsingTripleDes(object value, byte[] key)
        {
            var data = ObjectToBytes(value);

            byte[] encryptedData;
            using (var cryptoProvider = new TripleDESCryptoServiceProvider())
            {
                cryptoProvider.Key = key;
                cryptoProvider.Mode = CipherMode.ECB;
                cryptoProvider.Padding = PaddingMode.PKCS7;

                encryptedData = cryptoProvider.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                cryptoProvider.Clear();
            }
            return encryptedData;
        }

        /// <summary>
        /// The serializer is built from the runtime type, while BytesToObject uses typeof(T), so
        /// the round trip relies on T naming the type that was encrypted.
        /// </summary>
        private static byte[] ObjectToBytes<T>(T obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            byte[] data;
            using (var stringWriter = new StringWriter())
            {
                var serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(stringWriter, obj);

                // StringWriter reports UTF-16, so the XML declaration names utf-16 even though
                // these bytes are UTF-8. Reading still works because BytesToObject decodes to a
                // string first, and a StringReader ignores the declared encoding.
                data = new UTF8Encoding().GetBytes(stringWriter.ToString());
            }

            return data;
        }

        private static T BytesToObject<T>(byte[] arrBytes)
        {
            T obj;
            using (var stringReader = new StringReader(new UTF8Encoding().GetString(arrBytes)))
            {
                var serializer = new XmlSerializer(typeof(T));

                obj = (T)serializer.Deserialize(stringReader);
            }

            return obj;
        }

        /// <summary>
        /// Static initialisers run in textual order, so the provider exists before both keys are
        /// exported from it.
        /// </summary>
        private static readonly RSACryptoServiceProvider _rsaCryptoServiceProvider = new RSACryptoServiceProvider();
        private static readonly RSAParameters _privateKey = _rsaCryptoServiceProvider.ExportParameters(true);
        public static readonly RSAParameters PublicKey = _rsaCryptoServiceProvider.ExportParameters(false);
        public static readonly int SymmetricKeyLength = 24; // TDES symmetric key has to be 192 bits, that is 24 bytes
    }
}
