/*
 * Exception for API error responses: it holds the error name, defaulting to NSException, and uses
 * the reason as its message, with a placeholder when the reason is null.
 */
using System;
using System.Runtime.Serialization;

namespace CrmAddin.Carerix.Api {
	[Serializable]
	public class CxException : Exception {
		internal string Name { get; } = "NSException";

		public CxException(string name, string reason) : base(reason ?? "(no reason given)") {
			Name = name ?? "NSException";
		}

		public CxException(string? message, Exception? innerException) : base(message, innerException) { }

		protected CxException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public CxException() { }
		public CxException(string? message) : base(message) { }
	}
}
