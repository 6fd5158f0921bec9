/*
 * Declares a fragment that hosts an add-in configuration control, which callers can read or
 * replace.
 */
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAddinCfgFragment : IFragment
    {
        IAddinConfigControl ConfigControl { get; set; }
    }
}
