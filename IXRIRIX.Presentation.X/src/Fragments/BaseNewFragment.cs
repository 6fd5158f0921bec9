using IXRIRIX.Presentation.X.Views;
using MyWebWindow;

namespace IXRIRIX.Presentation.X.Fragments
{
    // A fragment that draws into its parent view's page.
    public abstract class BaseNewFragment : BaseFragment
    {
        protected BaseNewFragment(BaseView parent)
        {
            Parent = parent;

            // The fragment's [Callback] methods answer the posts of the parent's page.
            foreach (var callback in WebWindow.FindCallbacks(this))
            {
                parent?.RegisterCallback(callback.Key, callback.Value);
            }
        }

        public BaseView Parent { get; }
    }
}
