/*
 * Looks up a url among the embedded resources of a given assembly, turning path separators into
 * the dots that resource names use and adding an optional prefix, then returns the bytes with a
 * mime type, or null when no such resource exists.
 */
using System.Linq;
using System.Reflection;
using MyWebWindow.Misc;
using MyWebWindow.Utils;

namespace MyWebWindow
{
    public class EmbeddedResourceLocator : IResourceLocator
    {
        private readonly string _prefix;
        private readonly EmbeddedResourceManager _manager;

        public EmbeddedResourceLocator(Assembly assembly, string prefix = null)
        {
            _prefix = prefix;
            _manager = new EmbeddedResourceManager(assembly);
        }

        public Resource LocateResource(WebWindow window, string url)
        {
            var sanitized = SanitizeUrl(url);
            if (!string.IsNullOrEmpty(_prefix))
            {
                sanitized = _prefix + "." + sanitized;
            }

            if (_manager.Exists(sanitized))
            {
                var bytes = _manager.GetBytes(sanitized);
                // The mime type is guessed from the original url's extension, not from the
                // rewritten resource name.
                var mt = MimeTypeHelper.GuessMimeTypeByExtension(url);
                return new Resource(bytes, mt);
            }
            return null;
        }

        /// <summary>
        /// Example: "/img/logo.png" becomes ".img.logo.png", splits with an empty first part that
        /// is dropped, and rejoins as "img.logo.png"; with prefix "Site" the lookup name is
        /// "Site.img.logo.png".
        /// </summary>
        private static string SanitizeUrl(string url)
        {
            var x = url.Replace('/', '.').Replace('\\', '.');
            var parts = x.Split('.');
            return string.Join(".", parts.Where(w => !string.IsNullOrEmpty(w)));
        }
    }
}
