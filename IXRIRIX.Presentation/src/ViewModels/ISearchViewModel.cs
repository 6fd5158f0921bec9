/*
 * Describes a search result item by a quick unsigned id plus the id, description, translated
 * description and integer priority of its source.
 */
namespace IXRIRIX.Presentation.ViewModels
{
    public interface ISearchViewModel
    {
        uint SearchItemQuickId { get; }
        string SourceId { get; }
        string SourceDescription { get; }
        string TranslatedSourceDescription { get; }
        int SourcePriority { get; }
    }
}
