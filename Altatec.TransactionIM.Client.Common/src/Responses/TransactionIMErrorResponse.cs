/*
 * Error response whose type is fixed to Error. GetErrorResponse casts the event to its int code
 * and takes the text from its Description; for example, SessionLocked gives -15 and "Session
 * locked".
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Responses
{
    [Serializable]
    public class TransactionIMErrorResponse : TransactionIMBaseResponse
    {
        public TransactionIMErrorResponse()
            : base(MessageType.Error)
        {
        }

        public static TransactionIMErrorResponse GetErrorResponse(TransactionIMEvent eventCode, Guid interactionId)
        {
            return new TransactionIMErrorResponse
            {
                EventCode = (int)eventCode,
                EventDescription = eventCode.GetDescription(),
                InteractionId = interactionId
            };
        }
    }
}
