/*
 * Response carrying an RSA public key, with Success giving EventCode 0. GetSuccessResponse sends
 * whatever RSAParameters it is given. AsymmetricCipher.PublicKey and Cipher.PublicKey hold only
 * the modulus and exponent, so they put no private fields into the message.
 */
using System;
using System.Security.Cryptography;

namespace Altatec.TransactionIM.Client.Common.Responses
{
    [Serializable]
    public class TransactionIMKeyResponse : TransactionIMBaseResponse
    {
        public RSAParameters PublicKey { get; set; }

        public TransactionIMKeyResponse()
            : base(MessageType.GetPublicKey)
        {
        }

        public static TransactionIMKeyResponse GetSuccessResponse(RSAParameters publicKey, Guid interactionId)
        {
            return new TransactionIMKeyResponse
            {
                PublicKey = publicKey,
                EventCode = (int) TransactionIMEvent.Success,
                EventDescription = TransactionIMEvent.Success.GetDescription(),
                InteractionId = interactionId 
            };
        }
    }
}
