/*
 * Wraps a hub peer as a search result, adding a source id, a translatable source description and a
 * quick id derived from the peer and the source.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Utils;

namespace IXRIRIX.Presentation.ViewModels
{
	public class SearchPeerHubModelViewModel : PeerHubModelViewModel, ISearchViewModel
	{
		private string _translatedSourceDescription;
		public SearchPeerHubModelViewModel(PeerHubPeerModel peer, string sourceId, string sourceDescription, IServices services)
			: base(peer, false, false, string.Empty, services)
		{
			// The quick id is derived from "peerId@sourceId", the same pattern SearchViewModel
			// uses for its Id.
			SearchItemQuickId = (Id + "@" + sourceId).ToQuickId();
			SourceId = sourceId;
			SourceDescription = sourceDescription;
			Translate();
		}
		public uint SearchItemQuickId { get;}
		public string SourceId { get;}
		[Translatable(nameof(TranslatedSourceDescription))]
		public string SourceDescription { get; }

		public string TranslatedSourceDescription
		{
			get => _translatedSourceDescription;
			set => SetField(ref _translatedSourceDescription, value);
		}

		/// <summary>
		/// Fixed at int.MaxValue, whereas other search rows receive their priority through the
		/// constructor.
		/// </summary>
		public int SourcePriority => int.MaxValue;
	}
}
