/*
 * Raised for API error replies that carry a message; TekmetricClient keeps the HTTP failure as the
 * inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace CrmAddin.Tekmetric.Api
{
	public class TekmetricException : Exception
	{
		public TekmetricException() { }

		public TekmetricException(string message) : base(message) { }

		public TekmetricException(string message, Exception innerException) : base(message, innerException) { }

		protected TekmetricException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
