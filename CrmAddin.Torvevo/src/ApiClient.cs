/*
 * Builds XML request documents for the CRM's lead and activity endpoints, posts them as UTF-8
 * text/xml and turns the XML reply into typed result objects. Each public method assembles its own
 * element tree and hands it to PostXmlForResult, which runs PostXml for the HTTP round trip,
 * parses the reply and checks its result code before returning it. The HttpClient, access key and
 * lead group are fixed at construction and shared by all calls.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Torvevo
{
    /// <summary>
    /// Wraps the XML-over-HTTP calls to the CRM API; every request carries the access key, and a
    /// non-zero result code is raised as TorvevoException.
    /// </summary>
    internal class ApiClient
    {
        /// <summary>
        /// Supplied by the caller and never disposed here; its BaseAddress must already be set,
        /// because every endpoint name passed to PostXml is relative.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly string _accessKey;
        /// <summary>
        /// Sent only when creating leads.
        /// </summary>
        private readonly string _leadGroup;

        internal ApiClient(HttpClient httpClient, string accessKey, string leadGroupId)
        {
            _httpClient = httpClient;
            _accessKey = accessKey;
            _leadGroup = leadGroupId;
        }

        /// <summary>
        /// The description goes into field1 and the subject into field2. Times use the invariant
        /// culture in 24-hour form, so a start at 3:05:09 PM gives a time part of 15:05:09.
        /// </summary>
        internal async Task<CreateResult> CreateActivityAsync(string leadId, DateTime startTime, string type, string subject, string description, DateTime endDate)
        {
            var xml = new XElement("data",
              new XElement("key", _accessKey),
              new XElement("request", "create"),
              new XElement("leadid", leadId),
              new XElement("datetime", startTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)),
              new XElement("type", type),
              new XElement("field1", description),
              new XElement("field2", subject)
            );
            // DateTime.MinValue means the activity has no end, so the enddatetime element is left
            // out altogether.
            if (endDate != DateTime.MinValue) {
                xml.Add(new XElement("enddatetime", endDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            }

            // Relative URI, resolved against the client's BaseAddress, which TorvevoAddin sets to the
            // site's /api/ path.
            return await PostXmlForResult<CreateResult>("APIActivity.php", xml).ConfigureAwait(false);
        }

        /// <summary>
        /// Search dates are sent as day/month/year with no time part, unlike the activity
        /// timestamps. Page and page size are passed through unchanged; the caller counts pages
        /// from 1.
        /// </summary>
        internal async Task<LeadsSearchResult> SearchLeadsAsync(DateTime start, DateTime end, string search, string status, int page, int perPage)
        {
            var xml = new XElement("data",
              new XElement("key", _accessKey),
              new XElement("request", "search"),
              new XElement("startdate", start.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)),
              new XElement("enddate", end.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)),
              new XElement("search", search),
              new XElement("status", status),
              new XElement("page", page),
              new XElement("perpage", perPage)
            );

            return await PostXmlForResult<LeadsSearchResult>("APILead.php", xml).ConfigureAwait(false);
        }

        internal async Task<LeadReadResult> ReadLeadAsync(string id)
        {
            var xml = new XElement("data",
              new XElement("key", _accessKey),
              new XElement("request", "read"),
              new XElement("id", id)
            );

            return await PostXmlForResult<LeadReadResult>("APILead.php", xml).ConfigureAwait(false);
        }

        /// <summary>
        /// The passed element is changed in place: it is renamed to lead and gets the key and lead
        /// group appended before being wrapped in data. The reply lists one item per lead, hence
        /// CreateResults rather than a single code.
        /// </summary>
        internal async Task<CreateResults> CreateLeadAsync(XElement lead)
        {
            lead.Name = "lead";
            lead.Add(
              new XElement("key", _accessKey),
              new XElement("leadgroup", _leadGroup)
            );

            var xml = new XElement("data", lead);

            return await PostXmlForResult<CreateResults>("APILeadCreateUpdate.php", xml).ConfigureAwait(false);
        }

        /// <summary>
        /// T picks which result parser runs; a type not listed falls back to the base TorvevoApiResult,
        /// and the "as T" cast then yields null.
        /// </summary>
        private async Task<T> PostXmlForResult<T>(string uri, XElement xml)
          where T : class
        {
            var torvevoResult = await PostXml(uri, xml).ConfigureAwait(false);

            // The batch reply is handled apart from the other types because it carries a status
            // and per-item codes instead of one top-level code. On failure the messages of all
            // items are flattened into one array and the first item's code is reported.
            if (typeof(T) == typeof(CreateResults)) {
                var result = new CreateResults(torvevoResult);

                if (result.Status != "0") {
                    throw new TorvevoException(result.Items?.SelectMany(itm => itm.Messages).ToArray(), result.Items?.FirstOrDefault()?.Code);
                }

                return result as T;
            }

            TorvevoApiResult apiResult = null;
            if (typeof(T) == typeof(LeadsSearchResult)) {
                apiResult = new LeadsSearchResult(torvevoResult);
            } else if (typeof(T) == typeof(LeadReadResult)) {
                apiResult = new LeadReadResult(torvevoResult);
            } else if (typeof(T) == typeof(CreateResult)) {
                apiResult = new CreateResult(torvevoResult);
            } else {
                apiResult = new TorvevoApiResult(torvevoResult);
            }

            // A reply with no code element gives a null Code, which also differs from "0" and is
            // therefore thrown.
            if (apiResult.Code != "0") {
                throw new TorvevoException(apiResult.Messages, apiResult.Code);
            }

            return apiResult as T;
        }

        /// <summary>
        /// The request is cancelled after the client's Timeout. The HTTP status is not checked; the
        /// body is parsed as XML whatever the status, so a body that is not XML makes XElement.Load
        /// throw.
        /// </summary>
        private async Task<XElement> PostXml(string uri, XElement xml)
        {
            using (var content = new StringContent(xml.ToString(), Encoding.UTF8, "text/xml"))
            using (var msg = new HttpRequestMessage(HttpMethod.Post, uri) {
                Content = content,
            })
            using (var cts = new CancellationTokenSource(_httpClient.Timeout))
            using (var response = await _httpClient.SendAsync(msg, cts.Token).ConfigureAwait(false)) {
                return XElement.Load(await response.Content.ReadAsStreamAsync().ConfigureAwait(false));
            }
        }
    }
}
