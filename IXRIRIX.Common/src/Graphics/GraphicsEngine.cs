using IXRIRIX.Common.Graphics.Default;

namespace IXRIRIX.Common.Graphics
{
    // The engine every caller draws with; GDI+ unless a platform installs another one (e.g. Skia on Mac).
    public static class GraphicsEngine
    {
        private static IGraphicsEngine _default;

        public static IGraphicsEngine Default => _default ?? (_default = new DefaultGraphicsEngine());

        public static void Initialize(IGraphicsEngine engine)
        {
            _default = engine;
        }
    }
}
