/*
 * Turns an assembly's CodeBase URI into the local directory that holds it, with percent-escapes
 * decoded.
 */
using System;
using System.IO;
using System.Reflection;

namespace MyWebWindow.Extensions
{
    public static class AssemblyExtensions
    {
        public static string GetAbsolutePath(this Assembly ass)
        {
            var uri = new UriBuilder(ass.CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }
    }
}
