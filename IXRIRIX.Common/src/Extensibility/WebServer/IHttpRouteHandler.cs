/*
 * Declares HTTP route handling both as an interface and as a delegate with the same
 * request-to-response signature.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.WebServer {
    public interface IHttpRouteHandler {
        Task<PreparedHttpResponse> HandleRequest(PreparedHttpRequest request);
    }

    public delegate Task<PreparedHttpResponse> RequestHandlerDelegate(PreparedHttpRequest request);
}
