using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Windows.Misc
{
    // Native library lookup, and the check that plug-in DLLs are signed by the product's own certificate.
    public static class DllLoader
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectory(string path);

        private static string AppFolder => AppDomain.CurrentDomain.BaseDirectory;

        // Native DLLs come from the x86 or x64 subfolder matching the process; elsewhere the OS loader's own path applies.
        public static void Init()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetDllDirectory(Path.Combine(AppFolder, Environment.Is64BitProcess ? "x64" : "x86"));
        }

        // Every DLL in the plug-in folders ("Plus Addins" and the extra CRM folder) must be signed with one of the
        // thumbprints; any other stops the start. An empty list (unsigned program, or a debugger) has nothing to compare with.
        public static void CheckSigned(string[] thumbprints)
        {
            if (thumbprints == null || thumbprints.Length == 0)
                return;

            var refused = new[] { Path.Combine(AppFolder, "Plus Addins"), Common.Platform.Platform.Current.ExtraCrmsFolder }
                .Where(Directory.Exists)
                .SelectMany(f => Directory.EnumerateFiles(f, "*.dll", SearchOption.AllDirectories))
                .Where(file => !CertificateUtils.TryGetCertificateThumbrintFromFile(file, out var thumbprint, out _) || !thumbprints.Contains(thumbprint, StringComparer.OrdinalIgnoreCase))
                .ToArray();
            foreach (var file in refused)
                Logger.Error("Not signed by an authorized certificate: " + file);
            if (refused.Length > 0)
                throw new SecurityException("Certificate mismatch! " + string.Join(", ", refused));
        }
    }
}
