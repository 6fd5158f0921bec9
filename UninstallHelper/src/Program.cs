/*
 * Silently uninstalls every installed product related to each upgrade code passed as a
 * comma-separated first argument, logging each step to a timestamped file in the temp folder. For
 * each code, Main asks msi.dll for related product codes one index at a time, runs msiexec to
 * uninstall each one, and waits for it to finish. Each product also gets its own verbose msiexec
 * log. Log appends to the path Main sets first, so it must not be called before that assignment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace UninstallHelper
{
    class Program
    {
        private static string _logFile;

        /// <summary>
        /// Writes the product code at the given index into the buffer and returns 0 on success; any
        /// nonzero result ends the loop for that upgrade code.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint MsiEnumRelatedProducts(
            string strUpgradeCode,
            int reserved,
            int iIndex,
            StringBuilder sbProductCode);

        private static void Log(string message)
        {
            File.AppendAllText(_logFile, $"[{DateTime.Now:u}] {message}{Environment.NewLine}");
        }

        private static void Exit(int exitCode)
        {
            Log($"Result: {exitCode}");
            Environment.Exit(exitCode);
        }

        static void Main(string[] args)
        {
            var tempDir = Path.GetTempPath();
            _logFile = Path.Combine(tempDir, $"UninstallHelper_{DateTime.UtcNow:yyyyMMddHHmmss}.log");
            Log(Environment.CommandLine);

            try
            {
                string[] upgradeCodes = null;

                if (!args.Any())
                {
                    Log("No parameters provided. Expected a comma-separated list of upgrade codes.");
                    // Exit ends the process here, so upgradeCodes is never null past this branch.
                    Exit(160);
                }
                else
                {
                    upgradeCodes = args[0].Split(',');
                    Log($"Given {upgradeCodes.Length} upgrade codes.");
                }
                
                // A product code is a braced 38-character GUID, so 39 characters leaves room for
                // the terminator.
                var sbProductCode = new StringBuilder(39);

                foreach (var upgradeCode in upgradeCodes)
                {
                    Log($"Enumerating related products of upgrade code: {upgradeCode} ...");
                    var index = 0;

                    while (true)
                    {
                        try
                        {
                            // A removed product leaves the list, so the next one takes its index.
                            var result = MsiEnumRelatedProducts(upgradeCode, 0, index, sbProductCode);

                            if (result != 0)
                            {
                                Log($"  MsiEnumRelatedProducts returned: {result}");
                                break;
                            };

                            var logFile = Path.Combine(tempDir, $"v3remove-{sbProductCode}.log");
                            var startInfo = new ProcessStartInfo("msiexec.exe", $"/uninstall {sbProductCode}  /norestart /quiet /l*v \"{logFile}\"")
                            {
                                UseShellExecute = false,
                                RedirectStandardOutput = true
                            };
                            
                            Log($"  Starting msiexec with command-line: {startInfo.Arguments}");
                            using (var process = Process.Start(startInfo))
                            {
                                Log($"  Waiting for msiexec process #{process.Id} to exit...");
                                process.WaitForExit();
                                Log($"    Uninstall result: {process.ExitCode}");
                                // After a failure other than 3010 (success, restart needed), the
                                // product is still listed, so index moves past it; after a
                                // successful removal the same index is queried again.
                                if (process.ExitCode != 0 && process.ExitCode != 3010) index++;
                            }
                        }
                        catch (Exception ex)
                        {
                            // index++ skips the product that threw, so the loop does not retry it
                            // forever.
                            Log($"  Exception processing product {index++} with code {sbProductCode}: {ex}");
                        }
                    }
                }

                Log("Finished.");
                // Exit code 0 is reported even if some individual uninstalls failed.
                Exit(0);
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex);
                Exit(-1);
            }
        }
    }
}
