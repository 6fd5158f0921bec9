/*
 * Wraps error JSON tokens as MaximizerError values and carries a list of them on an exception. An
 * object token supplies Message and ErrorCode, a string token becomes the message, and any other
 * token gives its text, or "Unknown" when null. The exception keeps the errors both in Errors and
 * in Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace CrmAddin.MaximizerCrm {
	[Serializable]
	public class MaximizerError {
		public string Message { get; }

		public int? ErrorCode { get; }

		public MaximizerError(JToken message) {
			if (message?.Type == JTokenType.Object) {
				Message = (string) message["Message"];
				ErrorCode = (int) message["ErrorCode"];
			}
			else if(message?.Type == JTokenType.String) Message = (string) message;
			else Message = message?.ToString() ?? "Unknown";
		}

		/// <summary>
		/// Without an ErrorCode, a message "x" prints as "Unknown error: x".
		/// </summary>
		public override string ToString() => (ErrorCode.HasValue ? $"Error {ErrorCode}: " : "Unknown error: ") + Message;
	}

	[Serializable]
	public class MaximizerException : Exception {
		public IReadOnlyList<MaximizerError> Errors { get; }

		public MaximizerException() { }

		public MaximizerException(string message) : base(message) { }

		public MaximizerException(string message, Exception innerException) : base(message, innerException) { }

		public MaximizerException(string message, IEnumerable<MaximizerError> errors) : this(message) {
			Errors = (errors ?? Enumerable.Empty<MaximizerError>()).ToList();
			// Each error is keyed by its position, 0, 1, 2 in order, because Data.Count grows with
			// each add.
			foreach (MaximizerError error in Errors) Data.Add(Data.Count, error);
		}

		protected MaximizerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
