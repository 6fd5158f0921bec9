/*
 * Hosts an EmbedIO HTTP and WebSocket server on the base class's URL prefixes and restarts it
 * whenever its TLS setup changes. Run checks for a certificate every three seconds, trying the
 * platform store first, then an alternate file, then the default self-signed file. When the result
 * changes, Run cancels and awaits the running server before it starts a new one. HTTP requests
 * become PreparedHttpRequest objects for HandleHttpRequest. WebSocket connects and messages go to
 * a handler matched by request URL, and outgoing WebSocket responses go out through the current
 * server's WsHandler.
 */
using EmbedIO;
using EmbedIO.WebSockets;
using Swan.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensibility;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using ILogger = Swan.Logging.ILogger;
using LogLevel = Swan.Logging.LogLevel;
using Logging = IXRIRIX.Common.Logging;

namespace  IXRIRIX.Extensibility.WebServer.Embedio
{
    public class EmbedioWebServer : BaseWebServerExtensibility, IDisposable
    {
        /// <summary>
        /// Replaced each time a server starts, so Send and Dispose always act on the latest
        /// instance; null until the first start.
        /// </summary>
        private WsHandler _wsHandler;

        public EmbedioWebServer(string[] urls)
            : base(urls)
        {
            // EmbedIO's Swan log output is forwarded to the common logger only in verbose mode.
            if (UcEnvironment.Verbose)
            {
                Logger.RegisterLogger(new EmbedioLogger());
            }
        }

        public static EmbedioWebServer FromBranding()
        {
            return new EmbedioWebServer(Branding.Current.GetStringArray("ExtensibilityWebServerUrlsStringArray"));
        }

        /// <summary>
        /// Both SSL results return a non-null certificate, while NoSsl leaves it null. The
        /// alternate file is used only when its name is set and the file exists.
        /// </summary>
        private static Configuration GetConfiguration(out X509Certificate2 cert)
        {
            cert = Platform.Current.FindServerCertificate("IntegratorApi");
            if (cert != null)
            {
                return Configuration.SslFromStore;
            }

            string path = null;
            if (Platform.Current.AltSelfSignedCertificateFileName != null && File.Exists(Platform.Current.AltSelfSignedCertificateFileName))
            {
                path = Platform.Current.AltSelfSignedCertificateFileName;
            }
            else if (File.Exists(Platform.Current.SelfSignedCertificateFileName))
            {
                path = Platform.Current.SelfSignedCertificateFileName;
            }

            // With no certificate in the store and no file on disk, the server runs without TLS.
            if (!path.IsNullOrEmpty())
            {
                cert = new X509Certificate2(path, "password");
                return Configuration.SslFromFile;
            }

            return Configuration.NoSsl;
        }

        public override async Task Run(CancellationToken token)
        {
            // Unknown is never returned by GetConfiguration, so the first pass always starts a
            // server.
            var cfg = Configuration.Unknown;
            string thumbprint = null;
            CancellationTokenSource serverCtoken = null;
            Task serverTask = null;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var newCfg = GetConfiguration(out var cert);
                    // A restart happens on a mode change or on a new thumbprint within the same
                    // mode. For example, a renewed store certificate keeps SslFromStore but
                    // changes the thumbprint.
                    if (newCfg != cfg || cert?.Thumbprint != thumbprint)
                    {
                        Logging.Logger.Info($"Web-server configuration has been changed: {cfg} -> {newCfg}");
                        serverCtoken?.Cancel();
                        // The old server is fully stopped before the new one is built, so two
                        // servers never run at once on the same prefixes.
                        await (serverTask ?? Task.CompletedTask);
                        serverCtoken?.Dispose();
                        serverCtoken = new CancellationTokenSource();
                        serverTask = RunServerUntilCancelled(cert, serverCtoken.Token);
                        cfg = newCfg;
                        thumbprint = cert?.Thumbprint;
                    }
                    else
                    {
                        // Nothing changed, so the certificate loaded on this pass is disposed,
                        // while the one held by the running server stays in use.
                        cert?.Dispose();
                    }

                    // When the token is cancelled, the delay throws and control leaves the loop
                    // through finally.
                    await Task.Delay(3000, token);
                }
            }
            finally
            {
                // Runs on cancellation or any exception, stopping and awaiting whichever server is
                // current.
                serverCtoken?.Cancel();
                await (serverTask ?? Task.CompletedTask);
                serverCtoken?.Dispose();
            }
        }

        private async Task RunServerUntilCancelled(X509Certificate2 cert, CancellationToken token)
        {
            Logging.Logger.Info($"Starting web-server at {string.Join(", ", BaseUris)} (cert: {cert?.Thumbprint ?? "N/A"})");
            // Created before the server is built so SendWebsocketResponse targets the module of
            // the server about to run.
            _wsHandler = new WsHandler(OnWebSocketConnected, OnWebSocketMessageReceived);
            // The HTTP module is registered first but is not final and skips WebSocket requests,
            // so those reach the WebSocket module.
            using (var server = new EmbedIO.WebServer(o => o
                        .WithUrlPrefixes(BaseUris)
                        .WithMode(HttpListenerMode.EmbedIO)
                        .WithCertificate(cert))
                    .WithModule(new HttpHandler(HandleHttpRequest))
                    .WithModule(_wsHandler))
            {
                await server.RunAsync(token);
            }
        }

        protected override void SendWebsocketResponse(object sender, PreparedWsResponse e)
        {
            // Fire-and-forget, so the caller is not blocked by the send. If there is no handler
            // yet, or Send returns null, the lambda falls back to a completed task.
            Task.Run(() => _wsHandler?.Send(e) ?? Task.CompletedTask);
        }

        private Task OnWebSocketMessageReceived(IWebSocketContext ctx, byte[] buffer, IWebSocketReceiveResult res)
        {
            var handler = WsHandlers.MatchHandlerByUrl(ctx.RequestUri.ToString());
            // A socket whose URL matches no registered handler is closed with status Away.
            if (handler is null) return ctx.WebSocket.CloseAsync(CloseStatusCode.Away);
            return handler.HandleMessage(new PreparedWsRequest(ctx.Id, buffer, null, null));
        }

        private async Task OnWebSocketConnected(IWebSocketContext ctx)
        {
            var handler = WsHandlers.MatchHandlerByUrl(ctx.RequestUri.ToString());
            if (handler is null)
            {
                await ctx.WebSocket.CloseAsync(CloseStatusCode.Away);
                return;
            }

            var req = new PreparedWsRequest(ctx.Id, null, ctx.RequestUri.ToString(), ctx.Headers);
            try
            {
                await handler.HandleClientConnected(req);
            }
            catch (Exception e)
            {
                // An exception from the handler closes the socket with InvalidData and the
                // exception message as reason.
                await ctx.WebSocket.CloseAsync(CloseStatusCode.InvalidData, e.Message);
            }
        }

        public void Dispose() => _wsHandler?.Dispose();

        /// <summary>
        /// Adapts EmbedIO requests to the prepared request/response delegate supplied by the outer
        /// class.
        /// </summary>
        private class HttpHandler : WebModuleBase
        {
            private readonly Func<PreparedHttpRequest, Task<PreparedHttpResponse>> _handler;

            public override bool IsFinalHandler => false;

            public HttpHandler(Func<PreparedHttpRequest, Task<PreparedHttpResponse>> handler)
                : base("/")
            {
                this._handler = handler;
            }

            protected override async Task OnRequestAsync(IHttpContext context)
            {
                // WebSocket upgrade requests are left for WsHandler.
                if (context.Request.IsWebSocketRequest) return;
                try
                {
                    // The whole body is buffered in memory before the delegate is called.
                    byte[] body = await context.Request.InputStream.ReadFullyAsync(1024);
                    var req = new PreparedHttpRequest(context.Request.Url, context.Request.HttpMethod,
                        body, context.Request.Headers);
                    var resp = await _handler(req);
                    if (resp != null)
                    {
                        await WriteResponse(context, resp);
                    }
                }
                finally
                {
                    // The request is marked handled even when the delegate throws or returns null.
                    context.SetHandled();
                }
            }

            private async Task WriteResponse(IHttpContext context, PreparedHttpResponse rp)
            {
                var response = context.Response;
                response.StatusCode = (int)rp.StatusCode;
                if (!string.IsNullOrEmpty(rp.ContentType))
                {
                    response.ContentType = rp.ContentType;
                }

                if (rp.ContentEncoding != null)
                {
                    response.ContentEncoding = rp.ContentEncoding;
                }

                // Adds permissive CORS headers allowing any origin and header, and the POST, GET
                // and DELETE methods.
                if (rp.CorsHeaders)
                {
                    response.Headers.Add("Access-Control-Allow-Origin", "*");
                    response.Headers.Add("Access-Control-Allow-Methods", "POST, GET, DELETE");
                    response.Headers.Add("Access-Control-Allow-Headers", "*");
                }

                if (rp.ExtraHeaders != null)
                {
                    // Applied after the CORS headers, so an extra header with the same name
                    // replaces it through the indexer.
                    foreach (string key in rp.ExtraHeaders)
                    {
                        response.Headers[key] = rp.ExtraHeaders[key];
                    }
                }

                if (rp.Body != null)
                {
                    // The body is written last, after status and headers are set.
                    await response.OutputStream.WriteAsync(rp.Body, 0, rp.Body.Length);
                }
            }
        }

        private class WsHandler : WebSocketModule
        {
            private readonly Func<IWebSocketContext, Task> _onConnected;
            private readonly Func<IWebSocketContext, byte[], IWebSocketReceiveResult, Task> _onMessageReceived;

            public WsHandler(Func<IWebSocketContext, Task> onConnected,
                             Func<IWebSocketContext, byte[], IWebSocketReceiveResult, Task> onMessageReceived)
                : base("/", true)
            {
                _onConnected = onConnected;
                _onMessageReceived = onMessageReceived;
            }

            public Task Send(PreparedWsResponse r)
            {
                // An empty context id means broadcast: the body is decoded as UTF-8 and sent as
                // text to every client.
                if (r.ContextId.IsNullOrEmpty())
                {
                    var msg = System.Text.Encoding.UTF8.GetString(r.Body);
                    return BroadcastAsync(msg);
                }

                // Otherwise the body goes as one complete binary message to the first active
                // client with that id, or the result is null when none matches.
                var sk = ActiveContexts.FirstOrDefault(f => f.Id == r.ContextId);
                return sk?.WebSocket.SendAsync(r.Body, true, CancellationToken.None);
            }

            protected override Task OnClientConnectedAsync(IWebSocketContext context)
            {
                return _onConnected(context);
            }

            protected override Task OnMessageReceivedAsync(
                IWebSocketContext context, byte[] buffer, IWebSocketReceiveResult result)
            {
                return _onMessageReceived(context, buffer, result);
            }
        }

        private class EmbedioLogger : ILogger
        {
            /// <summary>
            /// Fatal and Error both map to the common Error level.
            /// </summary>
            private static Dictionary<LogLevel, Common.LogLevel> LogLevelMap = new Dictionary<LogLevel, Common.LogLevel>
            {
                { LogLevel.Trace, Common.LogLevel.Trace },
                { LogLevel.Debug, Common.LogLevel.Debug },
                { LogLevel.Fatal, Common.LogLevel.Error },
                { LogLevel.Warning, Common.LogLevel.Warning },
                { LogLevel.Info, Common.LogLevel.Info },
                { LogLevel.Error, Common.LogLevel.Error },
            };

            public void Dispose()
            {
            }

            public void Log(LogMessageReceivedEventArgs logEvent)
            {
                // Levels missing from the map are logged as Trace.
                var level = LogLevelMap.GetValueOrDefault(logEvent.MessageType, Common.LogLevel.Trace);
                Logging.Logger.Write(logEvent.Message, level, logEvent.CallerMemberName, logEvent.Source,
                    logEvent.CallerLineNumber);
            }

            /// <summary>
            /// Reports the lowest level so every message EmbedIO emits is passed to Log.
            /// </summary>
            public LogLevel LogLevel => LogLevel.Trace;
        }

        private enum Configuration
        {
            /// <summary>
            /// Only the starting value in Run.
            /// </summary>
            Unknown,
            NoSsl,
            SslFromFile,
            SslFromStore
        }
    }
}
