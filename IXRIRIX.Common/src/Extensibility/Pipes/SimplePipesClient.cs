/*
 * Talks to a helper process over a named pipe: Connect optionally starts or reuses the helper
 * executable, opens the pipe with retries and starts a background task that reads from it.
 * Outgoing requests are CommandDto subclasses packed to JSON, encoded as UTF-8 and written to the
 * pipe. Incoming bytes are split into JSON objects, unpacked to CommandDto and raised through
 * Event. PipeName and the connection settings must be set before Connect, and sends made before a
 * successful Connect do nothing.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility.Pipes.DTO;
using IXRIRIX.Common.Misc;
using System.Linq;
using System.Text;
using System.IO;

namespace IXRIRIX.Common.Extensibility.Pipes
{
    public class SimplePipesClient : IDisposable
    {
        private const string NamedPipesName = "Integrator";

        /// <summary>
        /// Base name plus the current session id, e.g. session 2 gives Integrator-2, so clients in
        /// different sessions use different pipes.
        /// </summary>
        public string PipeName { get; set; } = $"{NamedPipesName}-{Process.GetCurrentProcess().SessionId}";
        public int ConnectionAttempts { get; set; } = 5;
        public TimeSpan ConnectRetryInterval { get; set; } = TimeSpan.FromSeconds(3);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>
        /// When null, Connect starts nothing and makes a single attempt against an already
        /// listening pipe.
        /// </summary>
        public string IntegratorExe { get; set; }
        /// <summary>
        /// Either a process found running in this session or one started by Connect; Connect kills
        /// it if all attempts fail.
        /// </summary>
        public Process IntegratorProcess { get; private set; }

        /// <summary>
        /// Raised on the background reader task, not on the thread that called Connect.
        /// </summary>
        public event EventHandler<EventEventArgs> Event;

        public class EventEventArgs : System.EventArgs
        {
            public EventEventArgs(CommandDto command) => Command = command;
            public CommandDto Command { get; }
        }

        public void RegisterApiAdddress(string apiAddress)
        {
            var rq = new RegisterApiAddressRequestDto
            {
                Payload = new RegisterApiAddressRequestDto.PayloadDto { ApiAddress = apiAddress }
            };

            SendCommand(rq);
        }

        public void ShowView(string view)
        {
            var rq = new ShowViewRequestDto
            {
                Payload = new ShowViewRequestDto.PayloadDto { View = view }
            };

            SendCommand(rq);
        }

        public void MakeCall(string tel)
        {
            var rq = new MakeCallRequestDto
            {
                Payload = new MakeCallRequestDto.PayloadDto { Tel = tel }
            };

            SendCommand(rq);
        }
        
        /// <summary>
        /// Actions that need no destination pass an empty string for it.
        /// </summary>
        public void Answer(string id) => DoCallAction(CallAction.Answer, id, "");
        public void Hangup(string id) => DoCallAction(CallAction.Hangup, id, "");
        public void Hold(string id) => DoCallAction(CallAction.Hold, id, "");
        public void Unhold(string id) => DoCallAction(CallAction.Unhold, id, "");
        public void Mute(string id) => DoCallAction(CallAction.Mute, id, "");
        public void Unmute(string id) => DoCallAction(CallAction.Unmute, id, "");
        public void RecordSuspend(string id) => DoCallAction(CallAction.RecordSuspend, id, "");
        public void RecordResume(string id) => DoCallAction(CallAction.RecordResume, id, "");
        public void TransferBlind(string id, string dest) => DoCallAction(CallAction.TransferBlind, id, dest);
        public void Deflect(string id, string dest) => DoCallAction(CallAction.Deflect, id, dest);
        public void TransferConsult(string id, string dest) => DoCallAction(CallAction.TransferConsult, id, dest);
        public void TransferComplete(string id) => DoCallAction(CallAction.TransferComplete, id, "");
        public void TransferCancel(string id) => DoCallAction(CallAction.TransferCancel, id, "");

        public void DoCallAction(CallAction action, string callId, string dest)
        {
            var rq = new CallActionRequestDto
            {
                Payload = new CallActionRequestDto.PayloadDto {
                                    CallAction = action,
                                    CallId = callId,
                                    Destination = dest
                                }
            };

            SendCommand(rq);
        }

        /// <summary>
        /// Writes the whole buffer, then blocks in WaitForPipeDrain until the other end has read
        /// it; with no connected pipe both calls are skipped and nothing is sent.
        /// </summary>
        public void SendData(byte[] buffer)
        {
            _connectedPipeClient?.Write(buffer, 0, buffer.Length);
            _connectedPipeClient?.WaitForPipeDrain();
        }

        /// <summary>
        /// Packs the command to JSON and sends its UTF-8 bytes; no length prefix or delimiter is
        /// added here.
        /// </summary>
        public void SendCommand(CommandDto rq)
        {
            var json = rq.Pack(false);
            var buff = Encoding.UTF8.GetBytes(json);

            SendData(buff);
        }

        /// <summary>
        /// Set only after a successful connect; shared by the send methods and the reader task.
        /// </summary>
        private NamedPipeClientStream _connectedPipeClient;

        /// <summary>
        /// Builds helper arguments, starts or reuses the helper, then tries to connect up to
        /// ConnectionAttempts times; returns on the first success and throws
        /// InvalidOperationException otherwise.
        /// </summary>
        public void Connect(string cfgFile = null, bool customNamedPipes = false, bool noUI = false)
        {
            var attempts = ConnectionAttempts;
            if(IntegratorExe != null)
            {
                if(!File.Exists(IntegratorExe))
                {
                    throw new InvalidOperationException($"File {IntegratorExe} doesn't exist");
                }

                // Each flag adds a leading space, e.g. noUI, cfgFile a.json and a custom pipe give
                // ' --noui --settingsfile="a.json" --pipename=Integrator-2'.
                var args = "";
                if(noUI)
                {
                    args += " --noui";
                }

                if(cfgFile != null)
                {
                    args = $"{args} --settingsfile=\"{cfgFile}\"";
                }

                if(customNamedPipes)
                {
                    args = $"{args} --pipename={PipeName}";
                }

                // Reuse of a running helper is only checked without a custom pipe name; with one,
                // a new helper is always started and given that name.
                if(!StartIntegrator(!customNamedPipes, args))
                {
                    attempts = 1;
                }
            }
            else
            {
                attempts = 1;
            }

            for(int i = 0; i < attempts; i++)
            {
                NamedPipeClientStream client = null;
                try
                {
                    // When a helper exe is set but its process is not alive there is nothing to
                    // connect to, so the loop stops and Connect throws.
                    if(IntegratorExe != null && (IntegratorProcess == null || IntegratorProcess.HasExited))
                    {
                        break;
                    }
                    client = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);

                    // Blocks up to ConnectTimeout, 5 seconds by default, and throws if no server
                    // answers, which falls into the retry handling below.
                    client.Connect((int) ConnectTimeout.TotalMilliseconds);

                    _connectedPipeClient = client;

                    // Fire-and-forget reader: loops while the pipe stays connected, feeding each
                    // chunk of up to 4096 bytes to ContinuousJsonReader and passing every JSON
                    // object it yields to ParseEvent.
                    _ = Task.Run(async () =>
                    {
                        var eventsReader = new ContinuousJsonReader();
                        var buffer = new byte[4096];
                        while(_connectedPipeClient.IsConnected)
                        {
                            var read = await _connectedPipeClient.ReadAsync(buffer, 0, 4096);
                            if(read > 0)
                            {
                                foreach(var jObject in eventsReader.Append(buffer, read))
                                {
                                    ParseEvent(jObject);
                                }
                            }
                        }
                    });

                    return;
                }
                catch (Exception)
                {
                    // A failed attempt disposes its stream and, except after the last one, waits
                    // ConnectRetryInterval; with defaults, 5 attempts of up to 5 s plus 4 waits of
                    // 3 s take about 37 s.
                    client?.Dispose();

                    if (i + 1 < attempts)
                    {
                        Thread.Sleep(ConnectRetryInterval);
                    }
                }
            }

            // After all attempts fail, the tracked helper is killed, including one that was found
            // already running rather than started here.
            if(IntegratorProcess != null && !IntegratorProcess.HasExited)
            {
                IntegratorProcess?.Kill();
            }

            throw new InvalidOperationException("Failed to connect to " + PipeName);
        }

        /// <summary>
        /// Commands for which CommandDto.Unpack returns null are dropped without raising Event.
        /// </summary>
        private void ParseEvent(Newtonsoft.Json.Linq.JObject jObject)
        {
            var dto = CommandDto.Unpack(jObject);
            if(dto != null)
            {
                Event?.Invoke(this, new EventEventArgs(dto));
            }
        }

        /// <summary>
        /// Matches by executable file name without extension, ignoring case, and only in the
        /// current session; tools\Integrator.exe matches process name Integrator.
        /// </summary>
        private static Process[] GetIntegratorProcesses(string integratorExe)
        {
            var processId = Process.GetCurrentProcess().SessionId;
            var integratorName = Path.GetFileNameWithoutExtension(integratorExe);
            return Process.GetProcesses().Where(w => w.ProcessName.Equals(integratorName, StringComparison.OrdinalIgnoreCase) && (w.SessionId == processId)).ToArray();
        }

        private static Process IsIntegratorRunning(string integratorExe)
        {
            return GetIntegratorProcesses(integratorExe).FirstOrDefault();
        }

        private bool StartIntegrator(bool checkIsRunning, string arguments = null)
        {
            var existing = IsIntegratorRunning(IntegratorExe);
            if (checkIsRunning && existing != null)
            {
                IntegratorProcess = existing;
                return true;
            }

            var exe = IntegratorExe;
            IntegratorProcess = Process.Start(exe, arguments);
            return true;
        }

        /// <summary>
        /// Disposes only the pipe stream; the helper process is not stopped.
        /// </summary>
        public void Dispose()
        {
            _connectedPipeClient?.Dispose();            
        }
    }
}
