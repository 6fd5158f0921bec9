/*
 * Common base of all broadcast payloads, each carrying a time, its BroadcastType and a subscriber
 * Guid. The XmlInclude list lets one XmlSerializer built for BroadcastArgs round-trip all four
 * subclasses, so a new subclass must be added to it.
 */
using System;
using System.Xml.Serialization;


namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    [Serializable]
    [XmlInclude(typeof(ModuleChangedArgs))]
    [XmlInclude(typeof(PatientChangedArgs))]
    [XmlInclude(typeof(SessionStatusChangedArgs))]
    [XmlInclude(typeof(SubscriberRemovedArgs))]
    public abstract class BroadcastArgs
    {
        public DateTime Time { get; set; }

        public BroadcastType BroadcastType { get; set; }

        public Guid SubscriberIdentifier { get; set; }
    }
}
