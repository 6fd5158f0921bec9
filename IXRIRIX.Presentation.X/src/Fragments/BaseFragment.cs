using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.X.Fragments
{
    // A fragment that lives inside a view and has no page of its own.
    public abstract class BaseFragment : IFragment
    {
        public virtual void Attached()
        {
        }

        public virtual void Detached()
        {
        }
    }
}
