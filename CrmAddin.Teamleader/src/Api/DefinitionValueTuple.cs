/*
 * Pairs a custom field's typed definition reference with its string value.
 */
namespace CrmAddin.Teamleader.Api
{
	public class DefinitionValueTuple
	{
		public TypeIdTuple Definition { get; set; }

		public string Value { get; set; }
	}
}
