/*
 * Starts a separate server executable of the requested bitness, links to it over two named pipes
 * and makes blocking JSON calls through them. The constructor creates the request pipe, starts the
 * server with the pipe name and assembly details, adds the process to _job, then waits for the
 * request pipe and the log pipe in that order before starting a background log reader. Invoke
 * sends each call as one JSON line and reads one line back. A returned exception is rethrown, and
 * a call that takes more than thirty seconds throws a timeout.
 */
using CrmAddin.Outlook.Common;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Windows.Misc;

namespace CrmAddin.Outlook
{
    public partial class RpcClient : IDisposable
    {
        private const int MakeRequestTimeoutSecs = 30;
        
        /// <summary>
        /// Type names are embedded so replies, exceptions included, deserialize to their sent
        /// types; each message must stay on one line because framing is WriteLine/ReadLine.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            Formatting = Formatting.None, // We don't have line terminators in the JSON
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple // Allows us to move client and server between framework versions
        };

        private readonly NamedPipeServerStream _requestPipe = null;
        private readonly StreamWriter _txReq;
        private readonly StreamReader _rxRes;

        private readonly NamedPipeServerStream _logPipe = null;
        private readonly StreamReader _rxLog;

        private readonly Job _job = new Job();
        private readonly object _requestLocker = new object();
        private bool _disposed = false;

        /// <summary>
        /// One GUID per client keeps pipe names unique; the log pipe reuses it with a "_log"
        /// suffix.
        /// </summary>
        private readonly Guid _name = Guid.NewGuid();
        public string Name { get { return _name.ToString(); } }

        public RpcClient(string bitness)
        {
			Type outlookSession = typeof (OutlookSession);
            string executableLocation = Assembly.GetAssembly(outlookSession).Location;
            var serverPath = Path.Combine(Path.GetDirectoryName(executableLocation), $"CrmAddin.Outlook.Server.{bitness}.exe");

            // The pipe must exist before the server starts, since the server receives its name as
            // the first argument.
            _requestPipe = new NamedPipeServerStream(Name);
            string commandLineArgs = $"{Name} \"{executableLocation}\" {outlookSession.FullName} {SessionType.Outlook}";
            if (Process.GetCurrentProcess().ProcessName.Equals("CrmAddinsTestApp", StringComparison.OrdinalIgnoreCase))
            {
                commandLineArgs += " debug";
            }
            var process = Process.Start(new ProcessStartInfo {FileName = serverPath, Arguments = commandLineArgs, UseShellExecute = false});
            _job.AddProcess(process.Handle);
            Console.WriteLine("Waiting for request pipe connection...");
            // Blocks with no timeout; the log pipe is only created after this returns, so the
            // server must connect to the request pipe first.
            _requestPipe.WaitForConnection();
            // AutoFlush pushes each request line into the pipe without an explicit Flush.
            _txReq = new StreamWriter(_requestPipe) {AutoFlush = true};
            _rxRes = new StreamReader(_requestPipe);

            _logPipe = new NamedPipeServerStream(Name + "_log");
            Console.WriteLine("Waiting for log pipe connection...");
            _logPipe.WaitForConnection();
            _rxLog = new StreamReader(_logPipe);

            Console.WriteLine("Starting log pipe reader...");
            var logReadThread = new Thread(OutlookLogReader) { IsBackground = true };
            logReadThread.Start();
        }

        public void Invoke(string method, params object[] args)
        {
            Invoke<object>(method, args);
        }

        public void Invoke(RemoteProcedureCall request)
        {
            Invoke<object>(request);
        }

        public T Invoke<T>(string method, params object[] args)
        {
            var request = RemoteProcedureCall.ForMethod(method, args);

            return Invoke<T>(request);
        }

        public T Invoke<T>(RemoteProcedureCall request)
        {
            using (var cancelSource = new CancellationTokenSource())
            {
                // Races the request; it is cancelled once the request wins so the delay does not
                // linger.
                var timeout = Task.Delay(TimeSpan.FromSeconds(MakeRequestTimeoutSecs), cancelSource.Token);
                var executeRequest = Task.Run(() =>
                {
                    // Allows only one write/read pair on the pipe at a time, so each reply is read
                    // by the caller that sent its request.
                    lock (_requestLocker)
                    {
                        var serializedRequest = JsonConvert.SerializeObject(request, JsonSettings);
                        _txReq.WriteLine(serializedRequest);
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT) _requestPipe.WaitForPipeDrain(); // Windows only: elsewhere the flushed write is enough

                        // A closed pipe gives null, which is replaced by "{}".
                        var response = _rxRes.ReadLine() ?? "{}";
                        var deserialized = JsonConvert.DeserializeObject(response, JsonSettings);
                        // Server-side failures arrive as serialized exceptions and are rethrown on
                        // this side.
                        if (deserialized is Exception ex)
                        {
                            throw ex;
                        }
                        return (T)deserialized;
                    }
                });

                // On timeout the worker task is not stopped and keeps the lock until its read
                // returns.
                if (timeout == Task.WhenAny(timeout, executeRequest).Result)
                {
                    throw new TimeoutException();
                }

                cancelSource.Cancel();

                // Result wraps any exception from the worker in an AggregateException.
                return executeRequest.Result;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    _requestPipe?.Dispose();
                    _job?.Dispose();

                    _logPipe?.Dispose();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
