/*
 * Wraps the Zoho Creator REST API on a shared JSON client base. It lists applications, reports,
 * forms and fields, and it reads, pages through and adds records. The four link-name properties
 * are shared state that is joined into URL paths as owner/app/report or owner/app/form, so they
 * must be set before the field and record calls; the report and form listings take owner and app
 * as arguments instead. HTTP failures become ZCApiException through the overridden hook. Response
 * bodies are checked again because a successful HTTP status can still carry a non-3000 code, which
 * is treated as an error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ZohoCreator.Api
{
    internal class ZohoCreatorApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// Path segments set by the caller. GetFieldsAsync throws a UserFriendlyException when the
        /// owner or app name is empty, while the record calls build their paths from whatever
        /// values are set.
        /// </summary>
        internal string AccountOwnerName { get; set; }
        internal string AppLinkName { get; set; }
        internal string ReportLinkName { get; set; }
        internal string FormLinkName { get; set; }

        public ZohoCreatorApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        internal async Task<ZCApplication[]> GetApplicationsAsync()
        {
            var result = await GetAsync<ZCListResponse>("applications").ConfigureAwait(false);
            return result.Applications;
        }

        internal async Task<ZCComponent[]> GetReportsAsync(string accountOwnerName, string appLinkName)
        {
            // The application is checked before the owner, so when both are empty the user is told
            // to select the application first.
            if (string.IsNullOrEmpty(appLinkName))
                throw new UserFriendlyException("Application needs selecting first.");

            if (string.IsNullOrEmpty(accountOwnerName))
                throw new UserFriendlyException("Account owner name needs entering first.");

            var response = await GetAsync<ZCListResponse>($"{accountOwnerName}/{appLinkName}/reports").ConfigureAwait(false);
            return response.Reports;
        }

        internal async Task<ZCComponent[]> GetFormsAsync(string accountOwnerName, string appLinkName)
        {
            if (string.IsNullOrEmpty(appLinkName))
                throw new UserFriendlyException("Application needs selecting first.");

            if (string.IsNullOrEmpty(accountOwnerName))
                throw new UserFriendlyException("Account owner name needs entering first.");

            var response = await GetAsync<ZCListResponse>($"{accountOwnerName}/{appLinkName}/forms").ConfigureAwait(false);
            return response.Forms;
        }

        internal async Task<ZCField[]> GetFieldsAsync(string formLinkName)
        {
            // Unlike the report and form listings, owner and app come from the properties here,
            // and the form name is checked last.
            if (string.IsNullOrEmpty(AppLinkName))
                throw new UserFriendlyException("Application needs selecting first.");

            if (string.IsNullOrEmpty(AccountOwnerName))
                throw new UserFriendlyException("Account owner name needs configuring first.");

            if (string.IsNullOrEmpty(formLinkName))
                throw new UserFriendlyException("Form needs selecting first.");

            var response = await GetAsync<ZCListResponse>($"{AccountOwnerName}/{AppLinkName}/form/{formLinkName}/fields").ConfigureAwait(false);
            return response.Fields;
        }

        // https://www.zoho.com/creator/help/api/v2/error-codes.html

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Every HTTP failure passed here becomes a ZCApiException carrying the HTTP status,
            // the body's code and message, and the original exception as inner; returning true
            // lets it replace the generic exception.
            var zcException = JsonConvert.DeserializeObject<ZCApiResponse>(hrx.Content);
            apiException = new ZCApiException(hrx.StatusCode, zcException.Code, zcException.ErrorMessage, hrx);
            return true;
        }

        internal async Task<ZCListResponse> GetRecordsAsync(string criteria, IEnumerable<string> fields, string cursor, int maxRecords)
        {
            var q = HttpUtility.ParseQueryString("");

            if (!string.IsNullOrEmpty(criteria))
                q["criteria"] = criteria;

            // The paging cursor is sent as a request header rather than a query parameter; with no
            // cursor, no header is sent.
            var headers = !string.IsNullOrEmpty(cursor)
                ? new[] { new KeyValuePair<string, string>("record_cursor", cursor) }
                : Enumerable.Empty<KeyValuePair<string, string>>();

            // Only 200 and 500 pass through unchanged; any other value, such as 300 or 0, is sent
            // as 1000.
            q["max_records"] = maxRecords == 200 ? "200" : maxRecords == 500 ? "500" : "1000";

            // A null or empty field list requests all fields; otherwise only the named ones are
            // requested, comma-joined, for example Name,Email.
            if (fields?.Any() == true)
            {
                q["field_config"] = "custom";
                q["fields"] = string.Join(",", fields);
            }
            else
            {
                q["field_config"] = "all";
            }

            try
            {
                return await GetListResponseAsync($"{AccountOwnerName}/{AppLinkName}/report/{ReportLinkName}?{q.XamarinSafeQueryToString()}", headers).ConfigureAwait(false);
            }
            catch (ZCApiException zcx) when (zcx.StatusCode == HttpStatusCode.NotFound && zcx.ErrorCode == 3100)
            {
                // A 404 with code 3100 is treated as having no matching records, so it yields an
                // empty page instead of an error.
                return new ZCListResponse { Data = Array.Empty<JObject>() };
            }
        }

        private async Task<ZCListResponse> GetListResponseAsync(string uri, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            using (var request = GetRequest(HttpMethod.Get, uri, null, headers))
            using (var response = await HttpClient.SendAsync(request).ConfigureAwait(false))
            {
                // In this case we need the request but when originating from GetResult then the request will be null.
                response.RequestMessage = response.RequestMessage ?? request;

                // When the base class reports a retry delay, the method logs a warning, waits, and
                // resends the same request by calling itself.
                if (TryGetRetryAfter(response, out var delay))
                {
                    Logger.Warning($"Too Many Requests. Retrying in {delay}. Request: GET {uri}");
                    await Task.Delay(delay).ConfigureAwait(false);
                    return await GetListResponseAsync(uri, headers).ConfigureAwait(false);
                }

                var result = await GetResult<ZCListResponse>(response).ConfigureAwait(false);

                // A successful HTTP status can still carry a code other than 3000, which is raised
                // as a ZCApiException with no inner exception.
                if (result.Code != 3000)
                    throw new ZCApiException(response.StatusCode, result.Code, result.ErrorMessage, null);

                // The next page's cursor comes back in a response header and is null when the
                // header is missing; passing it back to GetRecordsAsync sends it as the
                // record_cursor header.
                result.NextCursor = response.Headers.TryGetValues("record_cursor", out var values)
                    ? values.FirstOrDefault()
                    : null;

                return result;
            }
        }

        internal async Task<RawImage> GetPictureAsync(string uri)
        {
            try
            {
                // Any exception from the download or from building the RawImage is logged and
                // turned into null, so callers must handle a missing picture.
                var bytes = await GetBytes(uri).ConfigureAwait(false);
                return new RawImage(bytes);
            }
            catch (Exception x)
            {
                Logger.Exception(x);
                return null;
            }
        }

        internal async Task<JObject> AddRecordAsync(IEnumerable<string> fields, JObject json)
        {
            // The request body has the shape {data: record, result: {fields: [...]}}; a null field
            // list becomes an empty array.
            var addRecordRequest = new { data = json, result = new { fields = (fields ?? Enumerable.Empty<string>()).ToArray() } };
            var response = await PostAsync<ZCApiResponse>($"{AccountOwnerName}/{AppLinkName}/form/{FormLinkName}", addRecordRequest).ConfigureAwait(false);

            // The HTTP call already succeeded at this point, so OK is recorded as the status
            // alongside the body's code.
            if (3000 != response.Code)
                throw new ZCApiException(HttpStatusCode.OK, response.Code, response.ErrorMessage, null);

            return response.Data;
        }
        
        internal async Task<JObject> GetRecordAsync(string recordId, IEnumerable<string> fields)
        {
            try
            {
                var q = HttpUtility.ParseQueryString("");
                q["field_config"] = "custom";
                // fields must not be null, since string.Join throws on a null sequence.
                q["fields"] = string.Join(",", fields);

                // A 400 response with code 9290 from this request is caught below and yields null
                // instead of throwing.
                var result = await GetAsync<ZCApiResponse>($"{AccountOwnerName}/{AppLinkName}/report/{ReportLinkName}/{recordId}?{q.XamarinSafeQueryToString()}").ConfigureAwait(false);

                // Both 3000 and 3190 are accepted here; any other code throws.
                if (result.Code != 3000 && result.Code != 3190)
                    throw new ZCApiException(HttpStatusCode.OK, result.Code, result.ErrorMessage, null);

                return result.Data;
            }
            catch (ZCApiException zcx) when (zcx.StatusCode == HttpStatusCode.BadRequest && zcx.ErrorCode == 9290)
            {
                return null; // Record has invalid Id.
            }
        }
    }
}
