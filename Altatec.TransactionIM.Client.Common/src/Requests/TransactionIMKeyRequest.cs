/*
 * Public-key request; MessageType is fixed to GetPublicKey, and there is no payload.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Requests
{
    [Serializable]
    public class TransactionIMKeyRequest : TransactionIMBaseRequest
    {
        public TransactionIMKeyRequest() : base(MessageType.GetPublicKey)
        {
        }
    }
}
