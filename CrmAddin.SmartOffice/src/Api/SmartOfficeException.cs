/*
 * Carries the message of an error element from a SmartOffice reply, as thrown by SendAsync. The
 * protected constructor lets instances be deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace CrmAddin.SmartOffice.Api
{
	[Serializable]
	public class SmartOfficeException : Exception
	{
		public SmartOfficeException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected SmartOfficeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public SmartOfficeException() : base()
		{
		}

		public SmartOfficeException(string message) : base(message)
		{
		}
	}
}
