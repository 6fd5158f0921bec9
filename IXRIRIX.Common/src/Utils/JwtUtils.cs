/*
 * Turns concatenated PEM public-key text into DER key blobs and checks RSA-signed JWTs against one
 * blob at a time. ParseKeys yields blobs that TryValidate accepts, while Parse only decodes a
 * token without checking it. TryValidate builds a fresh RSA key on each call and reports every
 * validation failure as false.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Cryptography;

using Microsoft.IdentityModel.Tokens;

using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Utils
{
    public class JwtUtils
    {
        static JwtUtils()
        {
            // Turns off the shared signature-provider cache, so each validation builds a new
            // provider instead of reusing a cached one.
            Microsoft.IdentityModel.Tokens.CryptoProviderFactory.Default.CacheSignatureProviders = false;
        }

        public static IEnumerable<byte[]> ParseKeys(string key)
        {
            // Splitting on the BEGIN marker keeps any text before the first block, plus each
            // block's body and END marker; empty pieces are dropped.
            var keys = key.Split(new string[] { "-----BEGIN PUBLIC KEY-----" }, StringSplitOptions.None).Where(w => !w.IsNullOrEmpty());

            foreach (var k in keys)
            {
                byte[] keyBytes = null;
                // A piece that is not valid Base64 is skipped silently, so two good blocks plus
                // stray text yield two arrays; as an iterator, nothing runs until the result is
                // enumerated.
                try
                {
                    keyBytes = Convert.FromBase64String(k.Replace("-----END PUBLIC KEY-----", "").Replace("\n", "").Trim());
                }
                catch
                { }

                if (keyBytes != null)
                {
                    yield return keyBytes;
                }
            }
        }

        public static JwtSecurityToken Parse(string token)
        {
            JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();
            // Only decodes; no signature, lifetime or issuer check happens here.
            return (JwtSecurityToken)handler.ReadToken(token);
        }

        public static bool TryValidate(string token, byte[] keyBytes, out SecurityToken validatedToken)
        {

            // Reads SubjectPublicKeyInfo DER; this sits outside the try, so malformed or non-RSA
            // bytes throw instead of returning false.
            RsaKeyParameters rsaparameters = (RsaKeyParameters)PublicKeyFactory.CreateKey(keyBytes);
            // Unsigned conversion drops the leading zero sign byte a BigInteger can carry.
            var rsaKeyinfo = new RSAParameters
            {
                Modulus = rsaparameters.Modulus.ToByteArrayUnsigned(),
                Exponent = rsaparameters.Exponent.ToByteArrayUnsigned()
            };

            using var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaKeyinfo);

            // Tokens must carry an expiry and a signature made with this key; audience and issuer
            // are not checked.
            var validationParameters = new TokenValidationParameters
            {
                RequireExpirationTime = true,
                RequireSignedTokens = true,
                // At least we validate signature
                ValidateAudience = false,
                ValidateIssuer = false,
                IssuerSigningKey = new RsaSecurityKey(rsa)
            };

            var tokenHandler = new JwtSecurityTokenHandler();

            try
            {
                tokenHandler.ValidateToken(token, validationParameters, out validatedToken);

                // Requires the current UTC time to lie between ValidFrom and ValidTo inclusive;
                // outside that window, the throw lands in the catch below.
                if (!(validatedToken.ValidFrom <= DateTime.Now.ToUniversalTime() && validatedToken.ValidTo >= DateTime.Now.ToUniversalTime()))
                {
                    throw new ArgumentException("Token not valid ");
                }

                return true;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
            {
                // Every failure, including the lifetime check, returns false with a null token.
                validatedToken = null;
                return false;
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }

    }
}
