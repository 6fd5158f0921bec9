// Stand-in for EmbedIO.WebServer: serves its URL prefixes with System.Net.HttpListener and passes each request to its modules in order.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Swan.Logging;

namespace EmbedIO
{
    public class WebServer : IDisposable
    {
        private readonly WebServerOptions _options;
        private readonly List<WebModuleBase> _modules = new List<WebModuleBase>();
        private HttpListener _listener;

        public WebServer(Func<WebServerOptions, WebServerOptions> configure)
        {
            _options = configure(new WebServerOptions());
        }

        public WebServer WithModule(WebModuleBase module)
        {
            _modules.Add(module);
            return this;
        }

        public async Task RunAsync(CancellationToken cancellationToken = default)
        {
            _listener = new HttpListener();
            foreach (var prefix in _options.UrlPrefixes)
            {
                _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            }

            if (_options.Certificate != null)
            {
                // Mono's HttpListener serves TLS with the certificate in this field; on Windows the certificate is bound to the port by the system.
                typeof(HttpListener).GetField("certificate", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(_listener, _options.Certificate);
            }

            _listener.Start();
            Logger.Log(LogLevel.Info, nameof(WebServer), $"Listening on {string.Join(", ", _options.UrlPrefixes)}");
            using (cancellationToken.Register(() => _listener.Stop()))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch (Exception) when (cancellationToken.IsCancellationRequested || !_listener.IsListening)
                    {
                        break;
                    }

                    var _ = Task.Run(() => HandleContextAsync(context));
                }
            }

            Logger.Log(LogLevel.Info, nameof(WebServer), "Stopped");
        }

        private async Task HandleContextAsync(HttpListenerContext listenerContext)
        {
            var context = new ListenerHttpContext(listenerContext);
            Logger.Log(LogLevel.Debug, nameof(WebServer), $"{context.Request.HttpMethod} {context.Request.Url}");
            try
            {
                foreach (var module in _modules)
                {
                    if (!module.Matches(context.Request.Url.AbsolutePath))
                    {
                        continue;
                    }

                    await module.HandleRequestAsync(context).ConfigureAwait(false);
                    if (context.IsHandled)
                    {
                        break;
                    }
                }

                if (!context.IsHandled)
                {
                    listenerContext.Response.StatusCode = (int)HttpStatusCode.NotFound;
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Error, nameof(WebServer), $"{context.Request.HttpMethod} {context.Request.Url} failed: {e}");
                try
                {
                    listenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                catch (Exception)
                {
                    // The headers have already been sent.
                }
            }
            finally
            {
                if (!context.IsUpgraded)
                {
                    try
                    {
                        listenerContext.Response.Close();
                    }
                    catch (Exception)
                    {
                        // The client has gone.
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (var module in _modules)
            {
                (module as IDisposable)?.Dispose();
            }

            _listener?.Close();
        }
    }
}
