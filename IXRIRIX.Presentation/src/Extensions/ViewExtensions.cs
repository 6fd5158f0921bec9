/*
 * Looks up the first fragment of a view that is of type T. When none matches it returns
 * default(T), which is null for reference types.
 */
using System.Linq;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Extensions
{
    public static class ViewExtensions
    {
        public static T Fragment<T>(this IView view) {
           return view.Fragments.OfType<T>().FirstOrDefault();
        }
    }
}
