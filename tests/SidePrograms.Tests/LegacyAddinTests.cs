using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace SidePrograms.Tests
{
    // CrmAddin.Legacy's legacy add-ins through CrmAddin.Legacy.Server's server (CrmAddin.Legacy.Server.exe next to the program, here LegacyHost, which
    // joins them as the Telleren bench does) on the old add-in stand-in (stubs/LegacyAddins): "Legacy Addins" holds it
    // signed with a test certificate, an unsigned copy and a signed copy changed after signing.
    public class LegacyAddinTests
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _log = Path.Combine(Path.GetTempPath(), "LegacyHost." + Guid.NewGuid().ToString("N") + ".log");

        private static string TestThumbprint => new X509Certificate2(File.ReadAllBytes(Path.Combine(Bin, "legacy-addins-cert.der"))).Thumbprint;

        private string Run(string authorizedThumbprints)
        {
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, "LegacyHost.exe")}\" {authorizedThumbprints} \"{_log}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var p = Process.Start(start))
            {
                var output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                return output;
            }
        }

        // The signed add-in, whose certificate the branding authorizes, is listed; created and loaded, it finds a contact by
        // name (and none for a name no one has), shows one by id and pages through all for the cache.
        [Fact]
        public void TheAuthorizedAddinSearchesShowsAndCaches()
        {
            var output = Run(TestThumbprint);
            Assert.Contains("addin: Sample contacts | " + Path.Combine(Bin, "Legacy Addins", "Addins.Sample.dll"), output);
            Assert.DoesNotContain("Addins.Unsigned.dll", output);
            Assert.Contains("search: 2 Alan Turing / Bletchley Park", output);
            Assert.Contains("search nobody: 0", output);
            Assert.Contains("show: 3 Grace Hopper / Navy Labs", output);
            Assert.Contains("cache: 1,2,3", output);
        }

        // A signed add-in changed after signing is refused: its digest no longer matches its signature.
        [Fact]
        public void AnAddinChangedAfterSigningIsRefused()
        {
            Assert.DoesNotContain("Addins.Tampered.dll", Run(TestThumbprint));
            Assert.Contains("Addins.Tampered.dll] Cannot consider legacy addin file as it is not code signed", File.ReadAllText(_log));
        }

        // The code-signature check stays in force: the unsigned copy is refused, and so is the signed one while the branding
        // authorizes another certificate.
        [Fact]
        public void UnsignedOrUnauthorizedAddinsAreRefused()
        {
            Assert.DoesNotContain("addin:", Run("0000000000000000000000000000000000000000"));
            var log = File.ReadAllText(_log);
            Assert.Contains("Addins.Unsigned.dll] Cannot consider legacy addin file as it is not code signed", log);
            Assert.Contains("Addins.Sample.dll] Cannot consider legacy addin file as it is code signed by a certificate that does not match any authorized certificates", log);
        }
    }
}
