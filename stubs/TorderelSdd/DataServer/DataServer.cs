// Stands in for the vendor's SDD data server (Torderel.Sdd.DataServer.exe) that Torderel.Sdd's client plug-in starts or attaches to.
// It serves IRequestHandlerTransfer over .NET Remoting IPC and writes its URL where the client looks for it (HKCU
// Software\CynoTro\Components\K0005003\Versions\1.0\Settings, value SddServerUrl.<session>); it signals the client's
// -waithandle(name) event when that can be opened, answers Ping and ByeBye, and ends after its last client's ByeBye, after
// a minute without a request, or at once when a server already answers at the registered URL. It keeps the data objects
// written to it, by contract, environment and element name: IDataObjectAccess Write adds one, Read answers the first whose
// data holds the filter expression, IDataObjectCollectionAccess Read all of them; any other request, or a read that finds
// nothing, is answered with an Exception message.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Converter = Torderel.Sdd.Data.ClientInterfaces.Converter;
using Torderel.Sdd.Data.PlugInInterfaces;
using Torderel.Sdd.Data.TransferObjects;
using Torderel.Sdd.TransportInterfaces.DataServer;

namespace Torderel.Sdd.DataServer
{
    public class RequestHandlerTransfer : MarshalByRefObject, IRequestHandlerTransfer
    {
        private readonly HashSet<string> clients = new HashSet<string>();
        private readonly Dictionary<string, List<string>> store = new Dictionary<string, List<string>>();
        public readonly ManualResetEvent LastClientGone = new ManualResetEvent(false);
        public DateTime LastRequest = DateTime.UtcNow;

        public override object InitializeLifetimeService() => null;

        public byte[] Execute(byte[] binaryRequest)
        {
            lock (this)
            {
                LastRequest = DateTime.UtcNow;
                return binaryRequest[0] == 1 ? Command(Converter.Convert(binaryRequest).Split(',')) : Answer(Request.FromByteArray(binaryRequest)).ToBinary();
            }
        }

        // "Ping,<client>,<process>,<user>" and "ByeBye,<client>".
        private byte[] Command(string[] command)
        {
            switch (command[0])
            {
                case RequestConstant.Ping:
                    clients.Add(command[1]);
                    return Converter.Convert(RequestConstant.PingResponse + "," + command[1]);
                case RequestConstant.ByeBye:
                    if (clients.Remove(command[1]) && clients.Count == 0)
                        LastClientGone.Set();
                    return Converter.Convert(RequestConstant.ByeByeResponse);
            }
            return Converter.Convert("Unknown command " + command[0]);
        }

        private Response Answer(Request request)
        {
            var r = (IRequest)request;
            request.Parameters.TryGetValue("ElementName", out var element);
            request.Parameters.TryGetValue("FilterExpression", out var filter);
            var key = r.Target.ContractIdentifier + "|" + r.Target.EnvironmentIdentifier + "|" + element;
            if (!store.TryGetValue(key, out var objects))
                objects = store[key] = new List<string>();
            var found = objects.Where(o => string.IsNullOrEmpty(filter) || o.Contains(filter)).ToList();
            switch (r.Operation.Interface + "." + r.Operation.Method)
            {
                case "Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess.Write":
                    objects.Add(request.Data);
                    return new Response();
                case "Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess.Read" when found.Count > 0:
                    return new Response { Data = found[0] };
                case "Torderel.Sdd.Data.ClientInterfaces.IDataObjectCollectionAccess.Read":
                    return new Response { Data = "<Collection>" + string.Concat(found) + "</Collection>" };
                case "Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess.Read":
                    return Error("SDD-404", $"No {element} in {r.Target.ContractIdentifier} matches '{filter}'.");
            }
            return Error("SDD-400", $"Unknown operation {r.Operation.Interface}.{r.Operation.Method}.");
        }

        private static Response Error(string id, string message)
        {
            var response = new Response();
            response.Messages.Add(new ResponseMessage { Id = id, MessageType = "Exception", Message = message });
            return response;
        }
    }

    public static class Program
    {
        private const string SettingsKey = @"Software\CynoTro\Components\K0005003\Versions\1.0\Settings";

        public static int Main(string[] args)
        {
            var valueName = "SddServerUrl." + Process.GetCurrentProcess().SessionId.ToString(CultureInfo.InvariantCulture);
            using (var settings = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                if (settings.GetValue(valueName) is string existing && Answers(existing))
                    return 0;

                var port = "Torderel.Sdd.DataServer." + Guid.NewGuid().ToString("N");
                ChannelServices.RegisterChannel(new IpcServerChannel(port), false);
                var transfer = new RequestHandlerTransfer();
                RemotingServices.Marshal(transfer, "RequestHandler.rem");
                var url = "ipc://" + port + "/RequestHandler.rem";
                settings.SetValue(valueName, url);
                settings.Flush();
                Console.WriteLine(url);

                var waitHandle = args.Select(a => Regex.Match(a, @"^-waithandle\((.+)\)$")).FirstOrDefault(m => m.Success)?.Groups[1].Value;
                if (waitHandle != null && EventWaitHandle.TryOpenExisting(waitHandle, out var ready))
                    ready.Set();

                while (!transfer.LastClientGone.WaitOne(5000) && DateTime.UtcNow - transfer.LastRequest < TimeSpan.FromMinutes(1))
                {
                }
                if (settings.GetValue(valueName) as string == url)
                    settings.DeleteValue(valueName);
                return 0;
            }
        }

        // Whether a data server answers a Ping at the URL.
        private static bool Answers(string url)
        {
            var channel = new IpcClientChannel();
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                var server = (IRequestHandlerTransfer)Activator.GetObject(typeof(IRequestHandlerTransfer), url);
                var ping = Converter.Convert("Ping,probe");
                ping[0] = 1;
                var answer = Converter.Convert(server.Execute(ping));
                server.Execute(ByeBye("probe"));
                return answer.StartsWith(RequestConstant.PingResponse, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                ChannelServices.UnregisterChannel(channel);
            }
        }

        private static byte[] ByeBye(string client)
        {
            var bytes = Converter.Convert("ByeBye," + client);
            bytes[0] = 1;
            return bytes;
        }
    }
}
