/*
 * Adds a locator for this assembly's embedded resources, rooted at "assets", to the caller's
 * resource pipeline.
 */
using System.Collections.Generic;
using MyWebWindow;

namespace IXRIRIX.Presentation.X
{
    public static class Resources
    {
        public static void AddToPipeline(List<IResourceLocator> p)
        {
            p.Add(new EmbeddedResourceLocator(typeof(Resources).Assembly,
                "assets"));
        }
    }
}
