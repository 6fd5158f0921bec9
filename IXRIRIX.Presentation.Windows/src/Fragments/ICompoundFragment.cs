using System.Collections.Generic;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    // A fragment made of child fragments, which the view binds to presenters as well.
    public interface ICompoundFragment : IFragment
    {
        IEnumerable<IFragment> Fragments { get; }
    }
}
