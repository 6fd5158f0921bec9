using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SidePrograms.Tests
{
    // UninstallHelper as a program, against the Windows Installer stand-in (stubs/Msi: msi.dll and msiexec.exe over a
    // file of installed products).
    public class UninstallHelperTests
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "UninstallHelper.Tests." + Guid.NewGuid().ToString("N"));

        private (int ExitCode, string Log) Run(string products, params string[] args)
        {
            Directory.CreateDirectory(_home);
            File.WriteAllText(Path.Combine(_home, "products"), products);
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UninstallHelper.exe");
            var msi = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Msi"));
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args.Select(a => "\"" + a + "\""))))
            {
                UseShellExecute = false
            };
            start.EnvironmentVariables["TMPDIR"] = _home;
            start.EnvironmentVariables["MSI_PRODUCTS"] = Path.Combine(_home, "products");
            start.EnvironmentVariables["PATH"] = msi + ":" + Environment.GetEnvironmentVariable("PATH");
            using (var p = Process.Start(start))
            {
                p.WaitForExit();
                var log = Directory.GetFiles(_home, "UninstallHelper_*.log").Select(File.ReadAllText).Single();
                return (p.ExitCode, log);
            }
        }

        // The product of each given upgrade code is removed by msiexec, one after the other; others stay.
        [Fact]
        public void RemovesTheProductsOfTheGivenUpgradeCodes()
        {
            const string v3 = "{11111111-1111-1111-1111-111111111111}", v3b = "{22222222-2222-2222-2222-222222222222}";
            var (exit, log) = Run($"{v3} {{AAAAAAAA-0000-0000-0000-000000000002}}\n{v3b} {{BBBBBBBB-0000-0000-0000-000000000001}}\n{{33333333-3333-3333-3333-333333333333}} {{CCCCCCCC-0000-0000-0000-000000000001}}\n",
                v3 + "," + v3b);

            Assert.Equal(0, exit);
            Assert.Contains("Given 2 upgrade codes.", log);
            Assert.Equal(2, log.Split('\n').Count(l => l.Contains("Uninstall result: 0")));
            Assert.Equal("{33333333-3333-3333-3333-333333333333} {CCCCCCCC-0000-0000-0000-000000000001}", File.ReadAllText(Path.Combine(_home, "products")).Trim());
            Assert.True(File.Exists(Path.Combine(_home, "v3remove-{AAAAAAAA-0000-0000-0000-000000000002}.log")));
        }

        // Two products of one upgrade code: after the first is removed the second moves to index 0, and is removed too.
        [Fact]
        public void RemovesEveryProductOfAnUpgradeCode()
        {
            const string v3 = "{11111111-1111-1111-1111-111111111111}";
            var (exit, log) = Run($"{v3} {{AAAAAAAA-0000-0000-0000-000000000001}}\n{v3} {{AAAAAAAA-0000-0000-0000-000000000002}}\n", v3);

            Assert.Equal(0, exit);
            Assert.Equal(2, log.Split('\n').Count(l => l.Contains("Uninstall result: 0")));
            Assert.Equal("", File.ReadAllText(Path.Combine(_home, "products")).Trim());
        }

        // Harmless mistakes: no argument ends with 160, and an upgrade code that is no GUID is refused by the installer.
        [Fact]
        public void MissingOrMalformedUpgradeCodesRemoveNothing()
        {
            var (exit, log) = Run("");
            Assert.Equal(160, exit);
            Assert.Contains("No parameters provided.", log);

            Directory.Delete(_home, true);
            (exit, log) = Run("{11111111-1111-1111-1111-111111111111} {AAAAAAAA-0000-0000-0000-000000000001}\n", "v3");
            Assert.Equal(0, exit);
            Assert.Contains("MsiEnumRelatedProducts returned: 87", log);
            Assert.DoesNotContain("Starting msiexec", log);
        }
    }
}
