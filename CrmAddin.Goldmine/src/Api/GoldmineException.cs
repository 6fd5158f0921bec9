/*
 * Exception type for GoldMine failures, raised when a response lacks a success status, a window or
 * handle can't be found, or the COM server isn't registered.
 */
using System;
using System.Runtime.Serialization;

namespace CrmAddin.Goldmine.Api
{
	[Serializable]
	public class GoldmineException : Exception
	{
		public GoldmineException(string message, string statusCode) : base(message)
		{
			// Callers read the status code back from Data["code"].
			Data["code"] = statusCode;
		}

		/// <inheritdoc />
		public GoldmineException(string message) : base(message)
		{

		}

		/// <inheritdoc />
		public GoldmineException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <inheritdoc />
		public GoldmineException()
		{
		}

		/// <inheritdoc />
		protected GoldmineException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{
		}
	}
}
