/*
 * Adds an encrypted byte payload as a public field, which XmlSerializer writes as base64.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Requests
{
    [Serializable]
    public abstract class TransactionIMRequest : TransactionIMBaseRequest
    {
        public byte[] EncryptedData;

        protected TransactionIMRequest()
        {
        }

        protected TransactionIMRequest(MessageType messageType) 
            : base(messageType)
        {
        }
    }
}
