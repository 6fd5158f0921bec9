/*
 * Encrypted request tied to a subscriber. The parameterless constructor leaves MessageType at
 * GetPublicKey until it is set or deserialised.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Requests
{
    [Serializable]
    public class TransactionIMProcessRequest : TransactionIMRequest
    {
        public Guid SubscriberIdentifier { get; set; }

        public TransactionIMProcessRequest()
        {
        }

        public TransactionIMProcessRequest(MessageType messageType) 
            : base(messageType)
        {
        }
    }
}
