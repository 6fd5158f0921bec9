using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments
{
    /// <summary>
    /// Builds a search from SearchText; OpenUrl receives the finished URL to open.
    /// </summary>
    public interface IWebSearchFragment : IFragment
    {
        /// <summary>
        /// The Text to search for.
        /// </summary>
        string SearchText { get; set; }

        /// <summary>
        /// The SearchText changed.
        /// </summary>
        event System.EventHandler SearchTextChanged;

        /// <summary>
        /// Open a web browser with the rendered URL
        /// </summary>
        void OpenUrl(string url);
    }
}
