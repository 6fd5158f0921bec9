/*
 * Declares a fragment holding a help URL string that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IUrlHelpFragment : IFragment
    {
        string HelpUrl { get; set; }
    }
}
