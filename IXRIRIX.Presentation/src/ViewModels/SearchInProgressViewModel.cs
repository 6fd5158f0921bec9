/*
 * Placeholder search row for a source whose search is still running. Its Id becomes
 * "InProgress@source", and it carries the error, partial records and a more-results flag.
 */
using System;

namespace IXRIRIX.Presentation.ViewModels
{
	public sealed class SearchInProgressViewModel : SearchViewModel
	{
		public SearchInProgressViewModel(string sourceId, string sourceDescription, int sourcePriority)
			: base("InProgress", sourceId, sourceDescription, sourcePriority)
		{
		}

		public Exception Exception { get; set; }
		public ISearchViewModel[] Records { get; set; }
		public bool HasMoreResults { get; set; }
	}
}
