/*
 * Root of every request. Each new instance gets a fresh random InteractionId, because the typed
 * constructor chains through the parameterless one. On deserialisation, XmlSerializer runs the
 * parameterless constructor first and then overwrites InteractionId with the sent value.
 */
using System;
using System.Xml.Serialization;

namespace Altatec.TransactionIM.Client.Common.Requests
{
    [Serializable]
    [XmlInclude(typeof(TransactionIMSubscriptionRequest))]
    [XmlInclude(typeof(TransactionIMProcessRequest))]
    [XmlInclude(typeof(TransactionIMKeyRequest))]
    public abstract class TransactionIMBaseRequest
    {
        public MessageType MessageType { get; set; }

        public Guid InteractionId { get; set; }

        protected TransactionIMBaseRequest()
        {
            InteractionId = Guid.NewGuid();
        }

        protected TransactionIMBaseRequest(MessageType messageType) 
            : this()
        {
            MessageType = messageType;
        }
    }
}
