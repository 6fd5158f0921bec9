/*
 * Carries a Monday GraphQL error. The message goes to the shared GraphQLException base, while the
 * code and raw data are kept as read-only properties set once in the constructor.
 */
using CrmAddin.Common.GraphQL;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Monday.Api.Types
{
	public class MondayGraphQLException : GraphQLException
	{
		/// <summary>See https://developer.monday.com/api-reference/docs/response-complexity#error-codes</summary>
		public string ErrorCode { get; }

		public JObject ErrorData { get; }

		public MondayGraphQLException(string code, string message, JObject data)
			: base(message)
		{
			ErrorCode = code;
			ErrorData = data;
		}
	}
}
