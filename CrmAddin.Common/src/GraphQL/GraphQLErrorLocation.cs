/*
 * Line and column within the query where a GraphQL error was reported.
 */
namespace CrmAddin.Common.GraphQL
{
	public class GraphQLErrorLocation
	{
		public int Line { get; set; }
		public int Column { get; set; }
	}
}
