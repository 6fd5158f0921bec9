using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.FragmentPresenters;

namespace IXRIRIX.Presentation.Extensions
{
    public static class ViewModelWithLifecycleExtensions
    {
        /// <summary>
        /// Activates the view model and returns it for fluent call.
        /// </summary>
        public static T ActivateInline<T>(this T viewModel, ViewModelWithLifecycle.IOwner owner) where T: ViewModelWithLifecycle
        {
            viewModel.Activate(owner);
            return viewModel;
        }
    }
}
