/*
 * Declares a fragment holding an array of policies that callers read and set.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IPolicyFragment : IFragment
    {
        Policy[] Policies { get; set; }
    }
}
