/*
 * Contract for wrappers: an Id, building a ContentElement, and attaching to or detaching from a
 * WebWindow.
 */
using MyWebWindow;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public interface IWrapper
    {
        string Id { get; }
        ContentElement CreateElement();
        void Attach(WebWindow parent);
        void Detach(WebWindow parent);
    }
}
