/*
 * Navigates to a view described by navigation options and restores the view for a given context
 * object.
 */
namespace IXRIRIX.Presentation.Services
{
    public interface IViewService
    {
        void NavigateTo(NavigateOptions opts);
        void Restore(object context);
    }
}
