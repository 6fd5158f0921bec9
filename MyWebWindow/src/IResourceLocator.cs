/*
 * Contract that maps a URL requested by a window to a Resource.
 */
using MyWebWindow.Native;

namespace MyWebWindow
{
    public interface IResourceLocator
    {
        Resource LocateResource(WebWindow window, string url);
    }
}
