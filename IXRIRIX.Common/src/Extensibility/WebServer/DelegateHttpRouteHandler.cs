using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    // Route handler over a delegate; requests with other methods get 405.
    public class DelegateHttpRouteHandler : IHttpRouteHandler
    {
        private readonly Func<PreparedHttpRequest, Task<PreparedHttpResponse>> _handler;
        private readonly string[] _methods;

        public DelegateHttpRouteHandler(Func<PreparedHttpRequest, Task<PreparedHttpResponse>> handler, params string[] methods)
        {
            _handler = handler;
            _methods = methods;
        }

        public Task<PreparedHttpResponse> HandleRequest(PreparedHttpRequest request)
        {
            if (_methods != null && _methods.Length > 0 && !_methods.Contains(request.Method, StringComparer.OrdinalIgnoreCase))
                return Task.FromResult(new PreparedHttpResponse(HttpStatusCode.MethodNotAllowed));
            return _handler(request);
        }
    }
}
