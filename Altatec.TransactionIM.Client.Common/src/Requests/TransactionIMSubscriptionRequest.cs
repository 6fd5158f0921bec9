/*
 * Subscribe request carrying an encrypted symmetric key next to the inherited encrypted payload.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Requests
{
    [Serializable]
    public class TransactionIMSubscriptionRequest : TransactionIMRequest
    {
        public byte[] EncryptedSymmetricKey;

        public TransactionIMSubscriptionRequest() : base(MessageType.Subscribe)
        {
        }
    }
}
