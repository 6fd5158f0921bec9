/*
 * Wizard view that exposes its configuration fragments and raises Save asynchronously.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using System;

    public interface IConfigWizardFragment : IFragment
    {
        IFragment[] ConfigFragments { get; }

        event EventHandler<AsyncEventArgs> Save;
    }
}
