using System.IO;

namespace IXRIRIX.Common.Utils
{
    // File helpers that create missing folders on write and tolerate missing files on read.
    public static class FileUtils
    {
        public static void EnsureDirectory(string folder)
        {
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        }

        public static string ReadAllTextIfExists(string file) => File.Exists(file) ? File.ReadAllText(file) : null;

        public static byte[] ReadAllBytesIfExists(string file) => File.Exists(file) ? File.ReadAllBytes(file) : null;

        public static void WriteAllText(string file, string text)
        {
            EnsureDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public static void WriteAllBytes(string file, byte[] bytes)
        {
            EnsureDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
        }

        public static Stream OpenRead(string file) => File.OpenRead(file);

        public static Stream OpenWrite(string file)
        {
            EnsureDirectory(Path.GetDirectoryName(file));
            return new FileStream(file, FileMode.Create, FileAccess.Write);
        }

        public static void Delete(string file)
        {
            if (File.Exists(file)) File.Delete(file);
        }
    }
}
