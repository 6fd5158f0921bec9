/*
 * Holds one process-wide RSA key pair in static fields. It encrypts with any public key passed in
 * and decrypts with the held private key. Both directions use PKCS#1 v1.5 padding (the false
 * argument), which limits plaintext to the modulus length in bytes minus 11.
 */
using System.Security.Cryptography;

namespace Altatec.TransactionIM.Client.Common.Cryptography
{
    public static class AsymmetricCipher
    {
        private static RSAParameters _privateKey;
        private static RSAParameters _publicKey;

        public static RSAParameters PublicKey
        {
            get { return _publicKey; }
        }

        /// <summary>
        /// Runs before first use, so DecryptUsingRsa always has a key. ExportParameters(true)
        /// includes the private fields, and the provider is disposed once they are exported.
        /// </summary>
        static AsymmetricCipher()
        {
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider())
            {
                SetKey(rsaCryptoServiceProvider.ExportParameters(true));
            }
        }

        /// <summary>
        /// Replaces the pair for the whole process. PublicKey keeps only the modulus and exponent,
        /// so handing it out never exposes D, P, Q or the other private fields.
        /// </summary>
        public static void SetKey(RSAParameters privateKey)
        {
            _privateKey = privateKey;
            _publicKey = new RSAParameters
            {
                Exponent = privateKey.Exponent,
                Modulus = privateKey.Modulus
            };
        }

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
    }
}
