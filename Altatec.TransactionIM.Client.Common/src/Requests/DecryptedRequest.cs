/*
 * Request bodies that carry the user's log-on details plus fields specific to each operation. The
 * XmlInclude list on the abstract base lets XmlHelper serialise with T set to DecryptedRequest and
 * recover the concrete subclass from xsi:type, so every new subclass must be listed there.
 * UnsubscribeRequest adds no fields, so its type alone carries its meaning.
 */
using System;
using System.Xml.Serialization;

namespace Altatec.TransactionIM.Client.Common.Requests
{
    [Serializable]
    [XmlInclude(typeof(SubscriptionRequest))]
    [XmlInclude(typeof(SwapModuleRequest))]
    [XmlInclude(typeof(SwapPatientRequest))]
    [XmlInclude(typeof(UnsubscribeRequest))]
    [XmlInclude(typeof(DeleteRequest))]
    public abstract class DecryptedRequest
    {
        public UserLogOnDetails UserLogOnDetails { get; set; }
    }

    [Serializable]
    public class DeleteRequest : DecryptedRequest
    {
        public PatientIdentifier PatientIdentifier { get; set; }
        public Guid EntityGuid { get; set; }
        public EntityType EntityType { get; set; }
    }

	[Serializable]
	public class SubscriptionRequest : DecryptedRequest 
	{
		public string ApplicationIdentifier { get; set; }
	}

	[Serializable]
	public class SwapModuleRequest : DecryptedRequest
	{
		public string ModuleName { get; set; }
	}

	[Serializable]
	public class SwapPatientRequest : DecryptedRequest 
	{
		public PatientIdentifier PatientIdentifier { get; set; }
	}

	[Serializable]
	public class UnsubscribeRequest : DecryptedRequest
	{

	}
}
