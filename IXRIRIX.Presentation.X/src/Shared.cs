/*
 * Holds one shared embedded-resource manager, created once with a null argument.
 */
using MyWebWindow;
using MyWebWindow.Misc;

namespace IXRIRIX.Presentation.X
{
    internal static class Shared
    {
        public static EmbeddedResourceManager ResourceManager { get; } = new(null);
    }
}
