/*
 * View that raises Action with a FragmentActionEventArgs for its host to carry out.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using System;

    public interface ICommonActionsFragment : IFragment
    {
        event EventHandler<FragmentActionEventArgs> Action;
    }
}
