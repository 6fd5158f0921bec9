using MyWebWindow;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.Extensions
{
    public static class DxWebWindowExtensions
    {
        public static DxWebElement DxElement(this WebWindow w, string selector, string dxClass)
            => new DxWebElement(w, selector, dxClass);

        public static DxWebElement DxButton(this WebWindow w, string selector)
            => new DxWebElement(w, selector, DxWebElement.ElementClasses.Button);
    }
}
