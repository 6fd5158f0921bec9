/*
 * Search row marking the end of a source's results. The base class turns its item id into
 * "NoMoreResults@source".
 */
namespace IXRIRIX.Presentation.ViewModels
{
	public sealed class SearchNoMoreResultsViewModel : SearchViewModel
	{
		public SearchNoMoreResultsViewModel(string sourceId, string sourceDescription, int sourcePriority)
			: base("NoMoreResults", sourceId, sourceDescription, sourcePriority)
		{
		}
	}
}
