/*
 * Shortcut that builds NavigateOptions from the view type T and a context, then attaches an
 * optional state object that is null by default. It passes the options to the service's own
 * NavigateTo.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.Extensions
{
    using IXRIRIX.Common;

    public static class ViewServiceExtensions
    {
        /// <summary>
        /// Just inlines NavigateTo with navigate options for fluent call.
        /// </summary>
        public static void NavigateTo<T>(this IViewService viewService, 
                                            object context, 
                                            StateObject state = null) where T: IView
        {
            viewService.NavigateTo(new NavigateOptions(typeof(T), context) { State = state });
        }
    }
}
