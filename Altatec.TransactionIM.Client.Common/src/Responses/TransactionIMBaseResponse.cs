/*
 * Root of every response: a MessageType, a numeric EventCode with its text, and an InteractionId.
 * Neither constructor sets InteractionId, so it stays Guid.Empty unless a factory or the sender
 * assigns it.
 */
using System;
using System.Xml.Serialization;

namespace Altatec.TransactionIM.Client.Common.Responses
{
    [Serializable]
    [XmlInclude(typeof(TransactionIMKeyResponse))]
    [XmlInclude(typeof(TransactionIMResponse))]
    [XmlInclude(typeof(TransactionIMErrorResponse))]
    public abstract class TransactionIMBaseResponse
    {
        public MessageType MessageType { get; set; }

        public int EventCode { get; set; }

        public string EventDescription { get; set; }

        public Guid InteractionId { get; set; }

        protected TransactionIMBaseResponse() { }

        protected TransactionIMBaseResponse(MessageType messageType)
        {
            MessageType = messageType;
        }
    }
}
