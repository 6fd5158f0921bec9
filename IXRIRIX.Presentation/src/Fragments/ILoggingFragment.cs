/*
 * Logging view that receives the log level choices write-only and holds the selected level as a
 * string.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.ViewModels;

    public interface ILoggingFragment : IFragment
    {
        string SelectedLogLevel { get; set; }

        EnumViewModel[] LogLevels { set; }
    }
}
