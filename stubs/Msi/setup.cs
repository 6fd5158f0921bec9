// Stand-in for the product's setup program (an installer bundle carrying its Windows Installer package), which the update
// hands its properties (NAME=value): it runs msiexec /i on the package it carries (the resource "package.msi") with them,
// logging beside itself. stubs/setup.sh builds and signs it as the update stand-in's installer.
using System.Diagnostics;
using System.IO;
using System.Reflection;

static class Setup
{
    static int Main(string[] args)
    {
        var self = Assembly.GetExecutingAssembly();
        var package = Path.ChangeExtension(self.Location, ".msi");
        using (var from = self.GetManifestResourceStream("package.msi"))
        using (var to = File.Create(package))
            from.CopyTo(to);
        var command = "/i \"" + package + "\"";
        foreach (var a in args)
            command += " " + a.Substring(0, a.IndexOf('=') + 1) + "\"" + a.Substring(a.IndexOf('=') + 1) + "\"";
        using (var msiexec = Process.Start(new ProcessStartInfo("msiexec.exe", command + " /l*v \"" + Path.ChangeExtension(self.Location, ".log") + "\"") { UseShellExecute = false }))
        {
            msiexec.WaitForExit();
            return msiexec.ExitCode;
        }
    }
}
