/*
 * Resolves a url for a window by first rejecting empty, "#", external and data: urls, then trying
 * this assembly's embedded resources under "Resources.", then asking each locator in the static
 * Pipeline in list order and returning the first non-null result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using MyWebWindow.Misc;
using MyWebWindow.Utils;

namespace MyWebWindow
{
    public static class ResourceLocator
    {
        internal static readonly EmbeddedResourceManager RootResourceManager = new EmbeddedResourceManager(Assembly.GetExecutingAssembly());
        /// <summary>
        /// Shared by every window; registration order sets precedence, and this assembly's embedded
        /// resources are always tried before any entry here.
        /// </summary>
        public static List<IResourceLocator> Pipeline { get; } = new List<IResourceLocator>();

        internal static Resource LocateResource(WebWindow webWindow, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (url == "#")
            {
                return null;
            }
            // File URIs and relative paths fall through; other absolute URIs get no local
            // resource.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri u) && !u.IsFile) // external url?
            {
                return null;
            }
            if (url.StartsWith(@"data:"))
            {
                return null;
            }

            // Example: "index.html" is looked up as "Resources.index.html".
            if (RootResourceManager.Exists("Resources." + url))
            {
                return new Resource(RootResourceManager.GetBytes("Resources." + url), MimeTypeHelper.GuessMimeTypeByExtension(url));
            }

            foreach (var resourceLocator in Pipeline)
            {
                var resource = resourceLocator.LocateResource(webWindow, url);
                if (resource != null)
                {
                    return resource;
                }
            }
            return null;
        }
    }
}
