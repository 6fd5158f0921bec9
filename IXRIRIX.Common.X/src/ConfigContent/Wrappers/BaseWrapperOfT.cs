using MyWebWindow;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    // A wrapper whose attached element has a known type (e.g. DxWebElement).
    public abstract class BaseWrapper<T> : BaseWrapper where T : WebElement
    {
        protected BaseWrapper(string type, XContentWidth width = XContentWidth.Normal) : base(type, width)
        {
        }

        public new T Element => (T)base.Element;
    }
}
