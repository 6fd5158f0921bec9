/*
 * Wraps a Survey Booker failure in an exception that keeps the original inner exception.
 */
using System;

namespace CrmAddin.SurveyBooker.Api
{
	class SurveyBookerException : Exception
	{
		#region Constructors

		internal SurveyBookerException(string message, Exception innerException) : base(message, innerException)
		{
		}

		#endregion
	}
}
