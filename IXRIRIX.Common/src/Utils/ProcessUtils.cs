using System;
using System.Diagnostics;
using System.Text;

namespace IXRIRIX.Common.Utils
{
    public static class ProcessUtils
    {
        // Opens the address with the program the system associates with it (browser, Teams, mail...).
        public static void OpenUrl(Uri uri)
        {
            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
        }

        public static int Execute(string filename, string args, out string stdout, out string stderr)
        {
            var stdOutSb = new StringBuilder();
            var stdErrSb = new StringBuilder();

            var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = filename,
                    Arguments = args,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                }
            };

            // e.Data holds one line without its newline, so a newline is appended after each line. It
            // is null at end of stream, and nothing is appended then.
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) stdOutSb.AppendLine(e.Data); };
            process.ErrorDataReceived += (sender, e) => { if (e.Data != null) stdErrSb.AppendLine(e.Data); };

            process.Start();

            // Both streams are drained asynchronously so that a full pipe on either one cannot
            // stall the child while we wait.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // The parameterless overload also waits for the asynchronous output readers to finish,
            // so both builders are complete afterwards.
            process.WaitForExit();

            stdout = stdOutSb.ToString();
            stderr = stdErrSb.ToString();

            return process.ExitCode;
        }

        // Like Execute, but gives up after the timeout (returning int.MinValue) and can kill the program then.
        public static int Run(string filename, string args, out string stdout, out string stderr, out int processId, bool noWindow, TimeSpan timeout, bool killOnTimeout, bool errorDialog)
        {
            var stdOutSb = new StringBuilder();
            var stdErrSb = new StringBuilder();
            using (var process = new Process { StartInfo = new ProcessStartInfo(filename, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = noWindow, ErrorDialog = errorDialog } })
            {
                process.OutputDataReceived += (sender, e) => { if (e.Data != null) stdOutSb.AppendLine(e.Data); };
                process.ErrorDataReceived += (sender, e) => { if (e.Data != null) stdErrSb.AppendLine(e.Data); };
                process.Start();
                processId = process.Id;
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                var exited = process.WaitForExit((int)timeout.TotalMilliseconds);
                if (exited)
                    process.WaitForExit();
                else if (killOnTimeout)
                    process.Kill();

                stdout = stdOutSb.ToString();
                stderr = stdErrSb.ToString();
                return exited ? process.ExitCode : int.MinValue;
            }
        }

        public static int ExecuteBashCommand(string command, out string stdout, out string stderr)
        {
            //wrap the cmd in double-quotes, escape the inner cmd's double-quotes (because we're always wrapping cmd in double-quotes)
            command = command.Replace("\"", "\"\"");
            // bash -c interprets the whole string as shell syntax.
            return Execute("/bin/bash", "-c \"" + command + "\"", out stdout, out stderr);
        }
    }
}
