using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;

namespace IXRIRIX.Common.Windows.CrmAddins
{
    // Waits for the browser to come back to the endpoint (a route, or a URL whose path is taken) on the local web server.
    public class WebServerCallback : ICallback
    {
        private readonly IWebServerExtensibility _webServer;
        private readonly string _route;
        private TaskCompletionSource<Uri> _hit;

        public WebServerCallback(IWebServerExtensibility webServer, string endpoint)
        {
            _webServer = webServer;
            Endpoint = endpoint;
            _route = Uri.TryCreate(endpoint, UriKind.Absolute, out var uri) ? uri.AbsolutePath : endpoint;
        }

        public string Endpoint { get; }

        public event EventHandler<CallbackHitEventArgs> CallbackHit;

        public void Start(string browseTo)
        {
            _hit = new TaskCompletionSource<Uri>(TaskCreationOptions.RunContinuationsAsynchronously);
            var hit = _hit;
            _webServer.RegisterHttpRoute(_route, new DelegateHttpRouteHandler(request =>
            {
                var args = new CallbackHitEventArgs(request.Uri);
                CallbackHit?.Invoke(this, args);
                hit.TrySetResult(args.Uri);
                return Task.FromResult(new PreparedHttpResponse(HttpStatusCode.OK, "text/html", Encoding.UTF8.GetBytes("<html><body>Done. You can close this window.</body></html>"), Encoding.UTF8));
            }));
            if (!string.IsNullOrEmpty(browseTo))
                Common.Platform.Platform.Current.OpenUrlInBrowser(browseTo);
        }

        public void Stop()
        {
            if (_hit == null)
                return;
            _webServer.UnregisterHttpRoute(_route);
            _hit.TrySetCanceled();
            _hit = null;
        }

        public async Task<Uri> WaitForCallbackAsync(string browseTo, CancellationToken cancel)
        {
            Start(browseTo);
            var hit = _hit;
            try
            {
                using (cancel.Register(() => hit.TrySetCanceled()))
                    return await hit.Task.ConfigureAwait(false);
            }
            finally
            {
                Stop();
            }
        }

        public void Dispose() => Stop();
    }
}
