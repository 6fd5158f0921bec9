/*
 * Exception for Freshdesk error responses: its message is the response's Description, and Errors
 * keeps the per-field errors, optionally wrapping the HTTP exception.
 */
using System;

namespace CrmAddin.Freshdesk.Api
{
	public class FreshdeskException : Exception
	{
		public FreshdeskApiError[] Errors { get; }

		public FreshdeskException(FreshdeskApiErrorResponse errorResponse) : base(errorResponse.Description)
		{
			Errors = errorResponse.Errors;
		}

		public FreshdeskException(FreshdeskApiErrorResponse errorResponse, Exception innerException) : base(errorResponse.Description, innerException)
		{
			Errors = errorResponse.Errors;
		}
	}
}
