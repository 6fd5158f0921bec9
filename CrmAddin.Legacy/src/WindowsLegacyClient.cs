/*
 * Starts a separate server executable and talks to it over named pipes named after a GUID unique
 * to each instance. The constructor creates request, log and branding pipe servers and launches
 * the server with that GUID as its argument. It then blocks until the request pipe connects and
 * starts background threads for the log and branding pipes. Send passes requests one at a time as
 * single lines, each answered by a single line. A static method runs the same executable in a
 * one-shot mode to list addins as JSON.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Utils;

namespace CrmAddin.Legacy
{
    public partial class WindowsLegacyClient : IDisposable
    {
        /// <summary>
        /// Keeps Send calls from overlapping, so each response line read belongs to the request
        /// just written.
        /// </summary>
        private readonly object _requestLocker = new object();
        /// <summary>
        /// Base of all three pipe names and the server's only command-line argument, so concurrent
        /// instances never share pipes.
        /// </summary>
        private readonly Guid _name = Guid.NewGuid();

        private readonly NamedPipeServerStream _requestPipe;
        private readonly StreamReader _rxRes;
        private readonly StreamWriter _txReq;

        private readonly NamedPipeServerStream _logPipe;
        private StreamReader _rxLog;

        private readonly NamedPipeServerStream _brandingPipe;
        private StreamReader _rxBranding;
        private StreamWriter _txBranding;

        public WindowsLegacyClient()
        {
            // The pipes exist before the process starts, so the server can connect to Name, Name +
            // "_log" and Name + "_branding" as soon as it runs.
            _requestPipe = new NamedPipeServerStream(Name);
            _logPipe = new NamedPipeServerStream(Name + "_log");
            _brandingPipe = new NamedPipeServerStream(Name + "_branding");

            Process.Start(new ProcessStartInfo { FileName = PathToClient, Arguments = Name, UseShellExecute = false });
            // Blocks with no timeout. Only the request pipe is awaited here.
            _requestPipe.WaitForConnection();

            // AutoFlush pushes each WriteLine into the pipe at once, which the Windows drain wait
            // in Send relies on.
            _txReq = new StreamWriter(_requestPipe) { AutoFlush = true };
            _rxRes = new StreamReader(_requestPipe);

            // Background threads do not keep the host process alive on exit.
            var logThread = new Thread(LegacyLogReader) { IsBackground = true };
            logThread.Start();

            var brandingThread = new Thread(LegacyBrandingPump) { IsBackground = true };
            brandingThread.Start();
        }

        public string Name { get { return _name.ToString(); } }

        public static string PathToClient
        {
            get
            {
                // The path can be any of two places.
                string ret = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "CrmAddin.Legacy.Server.exe");

                // The fallback is the directory of the current user's App Paths registry entry.
                // Its result is returned without an existence check.
                if (!File.Exists(ret))
                    ret = Path.Combine(
                        Path.GetDirectoryName((string)Registry.GetValue (@"HKEY_CURRENT_USER\software\Microsoft\Windows\CurrentVersion\App Paths\PhoneHelper.exe", "", "")),
                        "CrmAddin.Legacy.Server.exe");
                return ret;
            }
        }

        public static CrmAddinInfo[] EnumerateAddinsSync()
        {
            // Passes the authorized thumbprints comma-joined after "--enumerate" and waits at most
            // 60 seconds.
            var exitCode = ProcessUtils.Run(
                PathToClient,
                "--enumerate " + string.Join(",", Branding.Other.AuthorizedThumbprints.Value),
                out var stdout, out var stderr, out int _,
                true, TimeSpan.FromSeconds(60),
                true, false);

            // int.MinValue from ProcessUtils.Run is treated as the timeout marker.
            if (exitCode == int.MinValue)
            {
                Logger.Error("Timed out waiting for Legacy Server to exit.");
            }
            else
            {
                Logger.Trace("Legacy Server exited with code " + exitCode);
            }

            if (!string.IsNullOrWhiteSpace(stderr))
                Logger.Warning($"Something went wrong during addin enumeration: {stderr}");

            // Empty output, for instance after a timeout, yields an empty array instead of a parse
            // attempt.
            if (string.IsNullOrEmpty(stdout))
                return Array.Empty<CrmAddinInfo>();

            var addinInfos = JsonConvert.DeserializeObject<AddinInfo[]>(stdout);
            Logger.Info("Number of legacy addins: " + addinInfos.Length);
            // Entries are sorted by display name. Any entry whose conversion throws becomes null
            // and is filtered out, so one bad addin does not hide the rest.
            return
                addinInfos
                    .OrderBy(ai => ai.DisplayName)
                    .Select(ai =>
                    {
                        try
                        {
                            var iSet = new ImageSet();

                            if (ai.Icon != null)
                            {
                                try
                                {
                                    // The icon is decoded only to read its size. The original Icon
                                    // data is what goes into the image set.
                                    using (var image = ai.Icon.ToImage())
                                        iSet.WithImage(image.Size.ToUcSize(), ai.Icon);
                                }
                                catch (Exception ex)
                                {
                                    // A failed icon is only logged, and the addin is still
                                    // returned with an empty image set.
                                    Logger.Warning($"Failed to get image for legacy addin {ai.TypeName}: {ex.Message}");
                                }
                            }

                            return CrmAddinInfo.Legacy(ai.TypeName, ai.AssemblyName, ai.Capabilities, ai.DisplayName, iSet);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Failed to get info for legacy addin {ai.TypeName}: {ex}");
                            return null;
                        }
                    })
                    .Where(cai => cai != null)
                    .ToArray();
        }

        /// <summary>
        /// Writes one serialized line, then blocks until the server sends one line back, and
        /// deserializes that as the result.
        /// </summary>
        public object Send(Request request)
        {
            try
            {
                // The null-conditional lets a null request still be logged, as an empty name.
                Console.WriteLine("Entering lock for " + request?.GetType().Name);
                lock (_requestLocker)
                {
                    var s = SerializationUtils.SerializeFully(request);
                    _txReq.WriteLine(s);
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT) _requestPipe.WaitForPipeDrain(); // Windows only: elsewhere the flushed write is enough
                    s = _rxRes.ReadLine();
                    return SerializationUtils.DeserializeFully<object>(s);
                }
            }
            finally
            {
                Console.WriteLine("Exited lock for " + request?.GetType().Name);
            }
        }

        #region Dispose pattern

        private bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Only the pipes are disposed, since the readers and writers wrap them. The
                    // server process is not touched here.
                    _requestPipe?.Dispose();
                    _logPipe?.Dispose();
                    _brandingPipe?.Dispose();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
