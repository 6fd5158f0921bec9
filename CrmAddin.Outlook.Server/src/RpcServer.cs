/*
 * Runs as a child process that serves reflection calls on one object over a named pipe. Startup
 * takes a pipe name, an assembly path, a type name and a session type. It then connects as a
 * client to a request pipe and a matching "_log" pipe, and creates the target instance. It reads
 * one JSON request per line, invokes the named member, and writes the return value or the
 * exception back as one JSON line. Assembly resolution from the parent directory is hooked in
 * before any of this begins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CrmAddin.Outlook.Common;
using Newtonsoft.Json;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Outlook.Server
{
    class RpcServer
    {
        /// <summary>
        /// Keyed by the full requested assembly name. Null results are cached as well, so a missing
        /// file is probed only once.
        /// </summary>
        private static readonly Dictionary<string, Assembly> _resolvedAssemblies = new Dictionary<string, Assembly>();
        static void Main(string[] args)
        {
            // Registered first, so that assemblies loaded later, such as dependencies of the
            // target assembly, can fall back to the parent directory.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveFromParentDirectory;
            try
            {
                // Fewer than four arguments throws IndexOutOfRangeException, and an unknown
                // session type throws ArgumentException; both end in the usage text below.
                var server = new RpcServerHandler(args[0], args[1], args[2], args[3]);
                server.Serve();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine();
                Console.WriteLine("Usage: pipe_name \"path to assembly\" type_full_name session_type [debug]");
            }
        }

        /// <summary>
        /// Looks for any assembly referenced by the server in the PARENT directory to the server executable. Useful when the server executable is placed and
        /// executed from a subdirectory of where the actual Venus Desktop add-in assemblies are
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static Assembly AssemblyResolveFromParentDirectory(object sender, ResolveEventArgs args)
        {
            try
            {
                if (!_resolvedAssemblies.ContainsKey(args.Name))
                {
                    var name = new AssemblyName(args.Name).Name + ".dll";
                    // GetFullPath normalises "dir/../" into the parent of the executable's
                    // directory.
                    var path = Path.Combine(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                                                             + "/../"), name);
                    _resolvedAssemblies[args.Name] = File.Exists(path) ? Assembly.LoadFile(path) : null;
                }

                return _resolvedAssemblies[args.Name];
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine();
                Console.WriteLine("Failed to resolve assembly '" + args.Name + "' for '" + (args.RequestingAssembly?.Location) +"'");
                // Returning null lets the runtime report its usual load failure.
                return null;
            }
        }

        internal class RpcServerHandler
        {
            private NamedPipeClientStream _pipe;
            private StreamReader _rxReq;
            private StreamWriter _txRes;
            private Type _type;
            private object _instance;

            private readonly string _pipeName;
            private readonly string _assemblyPath;
            private readonly string _typeName;
            private readonly SessionType _sessionType;

            internal RpcServerHandler(string pipeName, string assemblyPath, string typeName, string sessionTypeName)
            {
                _pipeName = pipeName;
                _assemblyPath = assemblyPath;
                _typeName = typeName;
                // Parsing ignores case, so "outlook" and "Outlook" pick the same member.
                if (!Enum.TryParse(sessionTypeName, true, out _sessionType)) { throw new ArgumentException("Invalid SessionType specified"); }
            }

            internal void Serve()
            {
                // The parent process must own both pipes. Each Connect call blocks without a
                // timeout, and the request pipe is connected before the log pipe.
                using (var logPipe = new NamedPipeClientStream(_pipeName + "_log"))
                using (var rpc = _pipe = new NamedPipeClientStream(_pipeName))
                {
                    Console.WriteLine("Connecting request pipe");
                    _pipe.Connect();
                    _rxReq = new StreamReader(_pipe);
                    // AutoFlush makes each response line leave right away instead of waiting in
                    // the writer's buffer.
                    _txRes = new StreamWriter(_pipe) { AutoFlush = true };

                    // even before accepting any requests, set up the environment
                    Console.WriteLine("Connecting log pipe");
                    logPipe.Connect();
                    Logger.AddTarget(new StreamLoggerTarget(logPipe));
                    try
                    {
                        // The session type is passed as the only constructor argument. If the type
                        // is not found, CreateInstance returns null, GetType then throws, and the
                        // outer catch logs it and ends the server.
                        _instance = Assembly.LoadFrom(_assemblyPath).CreateInstance(_typeName, false, BindingFlags.CreateInstance, null, new object[]
                                                                                                 {_sessionType}, CultureInfo.CurrentCulture, null);
                        _type = _instance.GetType();

                        // A failed request does not stop the loop; only a disconnect by the parent
                        // does.
                        while (_pipe.IsConnected)
                        {
                            try
                            {
                                // Framing is one message per line, which relies on both sides
                                // serialising without line breaks.
                                var req = JsonConvert.DeserializeObject<RemoteProcedureCall>(_rxReq.ReadLine(), JsonSettings);

                                // req.Flags decides whether the member is called as a method or
                                // read or written as a property or field.
                                var retVal = _type.InvokeMember(req.MemberName, req.Flags, null, _instance, req.Arguments.ToArray(), CultureInfo.InvariantCulture);
                                SendResponse(retVal);
                            }
                            catch (Exception e)
                            {
                                // Logged through the pipe target added above, so the parent also
                                // sees it.
                                Logger.Exception(e, nameof(Serve));
                                // try and alert the client
                                if (_pipe.IsConnected) { SendResponse(e); }
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e, nameof(Serve));
                    }
                }
            }

            /// <summary>
            /// TypeNameHandling.All embeds type names, so arguments, results and exceptions come
            /// back as their concrete types. The Simple format leaves version numbers out of
            /// assembly names. Formatting.None keeps each message on one line.
            /// </summary>
            private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
                                                                          {
                                                                         TypeNameHandling = TypeNameHandling.All
                                                                         , TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
                                                                         , Formatting = Formatting.None
                                                                     };

            private void SendResponse(object response)
            {
                var result = JsonConvert.SerializeObject(response,JsonSettings);
                _txRes.WriteLine(result);
                // Blocks until the client has read every byte written.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) _pipe.WaitForPipeDrain(); // Windows only: elsewhere the flushed write is enough
            }
        }

        internal static class NativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern int MessageBox(int hWnd, String text, String caption, uint type);
        }
    }
}
