/*
 * Success response holding an encrypted payload and a subscriber Guid. Unlike the key and error
 * responses, its MessageType is not fixed: the parameterless constructor leaves it at
 * GetPublicKey. GetSuccessResponse sets it from its argument and echoes the given subscriber and
 * interaction id with EventCode 0.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Responses
{

    [Serializable]
    public class TransactionIMResponse : TransactionIMBaseResponse
    {
        public byte[] EncryptedData;

        public Guid SubscriberIdentifier { get; set; }

        public TransactionIMResponse()
        {
        }

        public TransactionIMResponse(MessageType messageType)
            : base(messageType)
        {
        }

        public static TransactionIMResponse GetSuccessResponse(Guid subscriberIdentifier, byte[] encryptedData, MessageType messageType, Guid interactionId)
        {
            return new TransactionIMResponse(messageType)
            {
                SubscriberIdentifier = subscriberIdentifier,
                EventCode = (int)TransactionIMEvent.Success,
                EventDescription = TransactionIMEvent.Success.GetDescription(),
                EncryptedData = encryptedData,
                InteractionId = interactionId
            };
        }
    }
}
