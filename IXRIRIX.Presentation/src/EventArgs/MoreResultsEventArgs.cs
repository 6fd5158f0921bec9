/*
 * Identifies, by id, the search source whose further results a MoreResults event asks for.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;

    public class MoreResultsEventArgs : System.EventArgs
    {
        public string SourceId { get; }

        public MoreResultsEventArgs(string sourceId)
        {
            SourceId = sourceId;
        }
    }
}
