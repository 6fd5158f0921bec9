/*
 * Sends an HTTP GET to the configured endpoint after filling its placeholders. Nothing is sent
 * when the endpoint is empty.
 */
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;

namespace Addin.Events.Actions
{
    public class RunWebServiceActionInfo : ActionInfo
    {
        public RunWebServiceActionInfo()
            : base(ActionType.RunWebService)
        {

        }

        public string Endpoint { get; set; }

        public override void Execute(BaseEventsAddin addin, CalculatedActionObject actionObject)
        {
            if (Endpoint.IsNullOrEmpty())
                return;

            // The request is started on the thread pool, and Execute returns without waiting for
            // the response.
            Task.Run(() => addin.HttpClient.Value.GetAsync(ParseParameters(Endpoint, addin.AddinHost, actionObject)));
        }
    }
}
