/*
 * Exception tagging a failure as General or Unauthorized alongside the inner cause; the
 * two-argument constructor passes an empty message to the base.
 */
using System;

namespace IXRIRIX.Common.Exceptions
{
	public class AuthoritiveFailureException : Exception
	{
		public AuthoritiveFailureException(FailureType failureType, string message, Exception innerException)
			: base(message, innerException)
		{
			Failure = failureType;
		}

		public AuthoritiveFailureException(FailureType failureType, Exception innerException)
			: base(string.Empty, innerException)
		{
			Failure = failureType;
		}

		public enum FailureType
		{
			General,
			Unauthorized,
		}

		public FailureType Failure { get; }
	}
}
