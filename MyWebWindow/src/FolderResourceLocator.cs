/*
 * Resource locator that resolves a url on disk, against the window's ResourceFolder when one is
 * set, and returns null when no file exists at the resulting path.
 */
using System;
using System.IO;
using MyWebWindow.Utils;

namespace MyWebWindow
{
    public class FolderResourceLocator : IResourceLocator
    {
        public virtual int Priority => 0;

        public virtual Resource LocateResource(WebWindow window, string url)
        {
            var path = url;
            if (!string.IsNullOrEmpty(window.ResourceFolder))
            {
                // If url is itself rooted, Path.Combine returns it unchanged.
                path = Path.GetFullPath(Path.Combine(window.ResourceFolder, url));
            }

            if (!File.Exists(path))
            {
                return null;
            }

            MimeTypeHelper.GuessMimeTypeByExtension(path);
            throw new NotSupportedException();
        }
    }
}
