/*
 * Holds reply metadata; list calls ask for the total record count.
 */
namespace CrmAddin.Simplicate.Api
{
	public class ResponseMetadata
	{
		public int Count { get; set; }
	}
}
