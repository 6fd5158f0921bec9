/*
 * Base class for search result rows. It combines an item id and its source into Id as
 * "item@source", derives the numeric quick id from that, and holds the source description, its
 * translated copy and the priority.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Extensions;

namespace IXRIRIX.Presentation.ViewModels
{
    public abstract class SearchViewModel : TranslatableViewModel, ISearchViewModel
	{
		public const string PeersSourceId = "#Peers";
		public const string PeersSourceDescription = "Users";

		private string _translatedSourceDescription;

		protected SearchViewModel(string searchItemId, string sourceId, string sourceDescription, int sourcePriority)
		{
			Id = searchItemId;
			SourceId = sourceId;
			SourceDescription = sourceDescription;
			SourcePriority = sourcePriority;			
			// The final Id is, for example, "InProgress@#Peers" for an in-progress row of the
			// peers source. QuickId is read after this assignment, so it follows the combined
			// value.
			Id = searchItemId + "@" + SourceId;
			SearchItemQuickId = (uint)QuickId;
			Translate();
		}

		public uint SearchItemQuickId { get; }
		public string SourceId { get; }
		[Translatable(nameof(TranslatedSourceDescription))]
		public string SourceDescription { get; }
		public string TranslatedSourceDescription
		{
			get => _translatedSourceDescription;
			set => SetField(ref _translatedSourceDescription, value);
		}
		public int SourcePriority { get; }

		/// <summary>
		/// No lifecycle work happens here; subclasses such as the address-book row override these
		/// hooks.
		/// </summary>
		protected override void InnerDeactivate()
		{
		}

		protected override void InnerActivate()
		{
		}
	}
}
