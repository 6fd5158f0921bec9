// Stand-in for the vendor's Torderel.Sdd.Data.ClientInterfaces: the request handler and exception factory contracts, the
// base request and response, and the small helpers the client plug-in (Torderel.Sdd) calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Torderel.Sdd.Data.ClientInterfaces
{
    public interface IRequestHandler
    {
        Response Execute(Request request);
    }

    public interface IRequestHelper
    {
    }

    public interface IClientExceptionFactory
    {
        Exception BuildServerException(Response response, Request request);

        void HandleDifferentIdentifiers(string responseIdentifier, string requestIdentifier);

        void HandleRemotingException(Exception e, bool preferThrow);

        void HandleRemotingTimeout(TimeSpan timeOut, TimeSpan elapsedTime, Exception exception);

        bool ResponseHasError(Response response);
    }

    // A request: named parameters and a data payload (the operation and target are the transfer object's).
    public class Request
    {
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public string Data { get; set; }

        public void SetParameter(string name, string value) => Parameters[name] = value;
    }

    // A response: the server's messages and its data payload.
    public class Response
    {
        public List<ResponseMessage> Messages { get; } = new List<ResponseMessage>();

        public string Data { get; set; }
    }

    public class ResponseMessage
    {
        public string Id { get; set; }

        public string Message { get; set; }

        public string MessageType { get; set; }

        public string AdditionalInformation { get; set; }
    }

    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }

        public ServiceException(string id, string message, Exception inner) : base(message, inner)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class UncriticalServiceException : ServiceException
    {
        public UncriticalServiceException(string id, string message, Exception inner) : base(id, message, inner)
        {
        }
    }

    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }

    // A request or answer on the wire: a leading kind byte (0 a serialized request or response; the client sets 1 for the
    // Ping/ByeBye text commands), then UTF-8 text.
    public static class Converter
    {
        public static byte[] Convert(string text)
        {
            var bytes = new byte[Encoding.UTF8.GetByteCount(text) + 1];
            Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 1);
            return bytes;
        }

        public static string Convert(byte[] data) => Encoding.UTF8.GetString(data, 1, data.Length - 1);
    }

    public static class BenchmarkUtility
    {
        public static string TimeString(Stopwatch watch) => watch.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // The client plug-in's start time, which its traces count from.
    public static class ClientPlugInStartup
    {
        private static readonly Stopwatch Watch = new Stopwatch();

        public static void Start()
        {
            if (!Watch.IsRunning)
                Watch.Start();
        }

        public static long Time => Watch.ElapsedMilliseconds;
    }

    public static class ProcessStarter
    {
        public enum Api
        {
            Win32
        }

        public static void Start(ProcessStartInfo startInfo, Api api) => Process.Start(startInfo)?.Dispose();
    }

    // The vendor's diagnostics sink; it holds nothing open here.
    public static class Diagnostic
    {
        public static void Close()
        {
        }
    }

    // The business context that the vendor's framework carries with each remote call; none here.
    public static class ContextInformation
    {
        public static void EnsureBusinessContext()
        {
        }

        public static void RemoveBusinessContext()
        {
        }
    }

    public enum CommunicationProtocol
    {
        Remoting,
        FrameworkHosting
    }

    // Which transport the installation uses: .NET Remoting to the data server (the framework-hosting client is not here).
    public class FeatureToggle
    {
        public CommunicationProtocol GetActiveCommunicationProtocol() => CommunicationProtocol.Remoting;
    }

    public static class Proxy
    {
        public static readonly object staticSyncRoot = new object();
    }
}
