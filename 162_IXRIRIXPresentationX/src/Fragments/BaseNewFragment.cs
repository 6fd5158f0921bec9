using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments
{
    // A fragment that draws into its parent view's page.
    public abstract class BaseNewFragment : BaseFragment
    {
        protected BaseNewFragment(BaseView parent)
        {
            Parent = parent;
        }

        public BaseView Parent { get; }
    }
}
