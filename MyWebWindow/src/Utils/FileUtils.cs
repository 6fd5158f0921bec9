/*
 * Resolves an asset name to the full path of an existing file by probing a fixed series of
 * locations. It can also read that file's whole text.
 */
using System;
using System.IO;
using System.Reflection;
using MyWebWindow.Extensions;

namespace MyWebWindow.Utils
{
    public class FileUtils
    {
        public static string ReadAsset(string res)
        {
            return File.ReadAllText(LocateAsset(res));
        }

        public static string LocateAsset(string res)
        {
            var file = res;
            // Probe order is the name as given, then the directory from the calling assembly's
            // GetAbsolutePath, then a Resources folder beside that directory. The first existing
            // file wins, and if none exists an exception is thrown.
            if (!File.Exists(file))
            {
                var assDir = Assembly.GetCallingAssembly().GetAbsolutePath();
                file = Path.Combine(assDir, res);
                if (!File.Exists(file))
                {
                    file = Path.Combine(assDir, "..", "Resources", res);
                    if (!File.Exists(file))
                        throw new Exception("Asset not found");
                }
            }

            return Path.GetFullPath(file);
        }
    }
}
