using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Addin.Api.Exceptions;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;

namespace Addin.Api
{
    // The HTTP API under <base>/v1/: "calls" lists the host's calls (GET) or dials "tel" (POST); "login" issues a token for
    // the user's credentials or refreshes one ("token"), which every other request carries when the branding asks for it.
    public class ApiV1Controller : IHttpRouteHandler
    {
        private readonly BaseApiAddin _addin;
        private readonly IAddinHost _addinHost;

        public ApiV1Controller(string basePath, BaseApiAddin addin, IAddinHost addinHost)
        {
            Route = "/" + basePath.Trim('/') + "/v1/";
            _addin = addin;
            _addinHost = addinHost;
        }

        public string Route { get; }

        public async Task<PreparedHttpResponse> HandleRequest(PreparedHttpRequest request)
        {
            var args = new NameValueCollection(System.Web.HttpUtility.ParseQueryString(request.Uri.Query)) { request.GetBodyAsFormData() };
            var action = request.Path.Substring(Math.Min(Route.Length, request.Path.Length)).Trim('/').ToLowerInvariant();
            try
            {
                if (action == "login")
                {
                    var token = args["token"] != null
                        ? Shared.TokenKeeper.TryRefresh(args["token"])
                        : args["username"] == _addinHost.LoginCredentials?.Username && args["password"] == _addinHost.LoginCredentials?.Password
                            ? Shared.TokenKeeper.Issue()
                            : (System.Collections.Generic.KeyValuePair<string, DateTime>?)null;
                    return token == null ? Reply(HttpStatusCode.Unauthorized, "Login failed") : Reply(new { Token = token.Value.Key, Expires = token.Value.Value });
                }

                if (Branding.Addin.ApiRequireLoginBoolean.Value && !Shared.TokenKeeper.Check(request.Headers?["Token"] ?? args["token"] ?? string.Empty))
                {
                    return Reply(HttpStatusCode.Unauthorized, "Token is invalid");
                }

                if (action == "calls" && request.Method == "GET")
                {
                    return Reply(_addinHost.Calls);
                }

                if (action == "calls" && request.Method == "POST")
                {
                    var tel = args["tel"];
                    if (tel.IsNullOrEmpty())
                    {
                        throw new MandatoryParameterMissingException("tel");
                    }

                    return Reply(await _addinHost.MakeCall(tel));
                }

                return Reply(HttpStatusCode.NotFound, "Unknown request");
            }
            catch (MandatoryParameterMissingException e)
            {
                return Reply(HttpStatusCode.BadRequest, e.Message);
            }
            catch (MakeCallThroughUiException e)
            {
                return Reply(HttpStatusCode.Conflict, e.Message);
            }
        }

        private static PreparedHttpResponse Reply(object body, HttpStatusCode code = HttpStatusCode.OK) =>
            new PreparedHttpResponse(code, "application/json", Encoding.UTF8.GetBytes(body.SerializeToJson(Shared.SerializerSettings)), Encoding.UTF8);

        private static PreparedHttpResponse Reply(HttpStatusCode code, string error) => Reply(new { Error = error }, code);
    }
}
