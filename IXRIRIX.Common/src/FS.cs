using System.Runtime.CompilerServices;

namespace IXRIRIX.Common
{
    public static class FS
    {
        // The caller's source file, for the Logger's source argument.
        public static string GetSourceInfo([CallerFilePath] string source = "") => source;
    }
}
