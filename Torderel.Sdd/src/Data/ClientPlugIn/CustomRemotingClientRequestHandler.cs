using System;
using Torderel.Sdd.Data.ClientInterfaces;

namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// Offers general means to access the SDD-server over a custom remotable host.
    /// </summary>
    public sealed class CustomRemotingClientRequestHandler : ServerAccessBase, IRequestHandler
    {
        internal CustomRemotingClientRequestHandler(ITransferService transferService, IClientExceptionFactory exceptionFactory)
            : base(transferService, exceptionFactory) { }

        /// <summary>
        /// Do not call this from within C#.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public string Execute(string requestXml)
        {
            // Raw XML requests are never forwarded to the server; this overload always throws, so
            // callers must pass a Request instead.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Executes the specified <paramref name="request"/> on the SDD-server.
        /// </summary>
        /// <exception cref="ServerClientException">Throws if an error occurs on the server.</exception>
        public Response Execute(Request request)
        {
            // This overload always raises an error when the server reports a failure; callers that
            // handle failures themselves pass false to the two-argument overload.
            bool throwOnServerError = true;
            return DoExecute(request, throwOnServerError);
        }

        /// <summary>
        /// Executes the specified <paramref name="request"/> on the SDD-server.
        /// </summary>
        /// <exception cref="ServerClientException">Throws if the server signalized an error and <paramref name="throwOnServerError"/> is <c>true</c>.</exception>
        public Response Execute(Request request, bool throwOnServerError)
        {
            return DoExecute(request, throwOnServerError);
        }
    }
}
