/*
 * Holds one column's id with its value and text, all plain strings.
 */
using Newtonsoft.Json;

namespace CrmAddin.Monday.Api.Types
{
	public class ColumnValue
	{
		public string Id { get; set; }
		public string Value { get; set; }
		public string Text { get; set; }
	}
}
