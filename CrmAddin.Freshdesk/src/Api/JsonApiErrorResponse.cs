/*
 * Shapes the JSON body of a Freshdesk error response: a description plus a list of field-level
 * errors.
 */
namespace CrmAddin.Freshdesk.Api
{
	public class FreshdeskApiErrorResponse
	{
		public string Description { get; set; }
		public FreshdeskApiError[] Errors { get; set; }
	}

	public class FreshdeskApiError
	{
		public string Field { get; set; }
		public string Message { get; set; }
		public string Code { get; set; }
	}
}
