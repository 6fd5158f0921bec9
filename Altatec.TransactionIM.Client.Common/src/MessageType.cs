/*
 * Request and response kinds. GetPublicKey, as the first member, is also the value any unset
 * MessageType holds.
 */
using System;

namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public enum MessageType
    {
        GetPublicKey,
        Subscribe,
        Unsubscribe,
        SwapPatient,
        SwapModule,
        Delete,
        Error
    }
}
