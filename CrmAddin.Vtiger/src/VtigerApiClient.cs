using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

#nullable enable
namespace CrmAddin.Vtiger
{
	/// <summary>
	/// de facto REST API client for Vtiger, despite the lack of any server-side resource model
	/// </summary>
	[SuppressMessage("ReSharper", "AsyncConverter.AsyncAwaitMayBeElidedHighlighting")]
	internal class VtigerApiClient : BaseJsonApiClient
	{
		/// <summary>
		/// Both credentials are kept so LoginAsync can run again whenever a session expires.
		/// </summary>
		private readonly string _username;
		private readonly string _accessKey;
		/// <summary>
		/// Null until LoginAsync succeeds, and reset to null at its start so the challenge request
		/// goes out without a session.
		/// </summary>
		private string? _sessionId;

		internal string? LoggedInUserId { get; private set; }
		internal string? VtigerVersion { get; private set; }
		internal Uri Url { get; }

		/// <summary>
		/// Flags the presence of fixes in higher Vtiger versions
		/// </summary>
		internal bool SupportsParenthesesInQueries = true;

		/// <summary>
		/// Cleared by LoginAsync for servers below major version 9, so it only reflects the server
		/// after the first login.
		/// </summary>
		internal bool SupportsSync = true;

		/// <summary>
		/// To work with CloudPOP, another component, the identity of a potential related item
		/// needs to be appended to the list of expected sms_phone, work_phone etc. search paramaters.
		/// </summary>
		internal bool CloudPopFormat = true;

		[SuppressMessage("ReSharper", "HeapView.ClosureAllocation")]
		public VtigerApiClient(HttpClient httpClient, string url, string username, string accessKey)
			: base(httpClient)
		{
            // Sets the shared HttpClient's base address, so one HttpClient instance cannot serve
            // two clients with different URLs.
            httpClient.BaseAddress = GetBaseAddress(url);
			Url = httpClient.BaseAddress;
            _username = username;
			_accessKey = accessKey;
		}

		/// <summary>
		/// Ensure URL formatting is what we expect - not too sloppy.
		/// For example, '/webservice.php/' or '//webservice.php' then
		/// will not be accepted.
		/// </summary>
		private static Uri GetBaseAddress(string url)
		{
			// If no scheme is supplied then HttpClient will throw "An invalid request URI
			// was provided. The request URI must either be an absolute URI or BaseAddress
			// must be set." So we default to https.
			var uriBuilder = url;
            if (uriBuilder.IndexOf("://", StringComparison.Ordinal) == -1)
			{
				uriBuilder = "https://" + uriBuilder;
			}

			// Bit of a mess here because of the flexbility allowed about how the URL
			// can be entered. Allowable forms are:
			//
			// https://yourdomain.com/crm
			// https://yourdomain.com/crm/webservice.php
			// https://yourdomain.com/crm/
			// yourdomain.com/crm
			//
			// We normalise to the form:
			//
			// https://yourdomain.com/crm/webservice.php
			if (!Uri.TryCreate(uriBuilder, UriKind.Absolute, out var uri))
			{
				throw new ArgumentException("Url has not been configured correctly");
			}

			// Strip off any parameters
			uriBuilder = uri.GetLeftPart(UriPartial.Path);

            // The case-insensitive check accepts "/WebService.php" but rewrites it, so the final
            // path always ends in lowercase "/webservice.php".
            if (uriBuilder.EndsWith("/webservice.php", StringComparison.OrdinalIgnoreCase))
			{
				// If we've ended up with capitalisation other than all lower
				// then we adjust to all lower.
				if (!uriBuilder.EndsWith("/webservice.php", StringComparison.Ordinal))
				{
					var index = uriBuilder.LastIndexOf("/webservice.php", StringComparison.OrdinalIgnoreCase);
					uriBuilder = uriBuilder.Substring(0, index) + "/webservice.php";
				}
			}
			else
			{
				if (!uriBuilder.EndsWith("/", StringComparison.Ordinal))
				{
					uriBuilder += "/";
				}
				uriBuilder += "webservice.php";
			}

			return new Uri(uriBuilder);
		}

		/// <summary>
		/// Builds "message (code)", for example "Permission denied (ACCESS_DENIED)"; it falls back
		/// to "error" when there is no message.
		/// </summary>
		private static string GetErrorMessage(ErrorDetails? error, string @default = "error")
		{
			var result = @default;
			if (!string.IsNullOrEmpty(error?.Message))
			{
				result = error!.Message;
			}
			if (!string.IsNullOrEmpty(error?.Code))
				result += $" ({error!.Code})";
			return result;
		}

		[SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
		private static T ProcessResponse<T>(Response<T> response)
		{
			if (!response.Success || response.Error != null)
			{
				// This exception is the signal that the Get and Post wrappers catch to log in
				// again and retry once.
				if (response.Error.Code == "INVALID_SESSIONID") // [sic] they're really shouting at us
				{
					throw new HttpResponseException(HttpStatusCode.Unauthorized, "INVALID_SESSIONID");
				}
				throw new UserFriendlyException("Operation failed: " + GetErrorMessage(response.Error));
			}
			return response.Result;
		}

		private async Task<T?> VtigerGetAsync<T>(Dictionary<string, string>? parameters = null, bool retry = true)
		{
			try
			{
				var query = HttpUtility.ParseQueryString("");
				foreach (var pair in parameters ?? Enumerable.Empty<KeyValuePair<string, string>>()) query[pair.Key] = pair.Value;
				// The session is appended only when parameters are given, so a call without
				// parameters sends no session.
				if (parameters != null && !string.IsNullOrEmpty(_sessionId))
				{
					query["sessionName"] = _sessionId;
				}

				// The query is sent relative to the base address, which already ends in
				// webservice.php.
				var result = await GetAsync<Response<T>>($"?{query}").ConfigureAwait(false);
				return ProcessResponse(result);
			}
			catch (HttpResponseException ex)
			{
				if (ex.StatusCode == HttpStatusCode.Unauthorized && retry)
				{
					// Session has expired or changed: login and try the same request again
					Logger.Info("Session has expired - relogging in");
					await LoginAsync().ConfigureAwait(false);
					// Retry is false here so that a second Unauthorized response is rethrown
					// instead of looping.
					return await VtigerGetAsync<T>(parameters, false).ConfigureAwait(false);
				}
				throw;
			}
		}

		/// <summary>
		/// This will be invoked by VtigerLogin since no _sessionId is present yet.
		/// Once logged in it needs to be sent as part of the request body.
		/// </summary>
		[SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Local")]
		[SuppressMessage("ReSharper", "HeapView.ClosureAllocation")]
		private async Task<T?> VtigerPostAsync<T>(Dictionary<string, string>? parameters = null, bool retry = true)
		{
			// POST /webservice.php with application/x-www-form-urlencoded for data encoding
			try
			{
				// Empty relative URI means the POST goes straight to the base address
				// webservice.php.
				var result = await PostAsync<Response<T>>("", BuildContent(parameters)).ConfigureAwait(false);
				return ProcessResponse(result);
			}
			catch (HttpResponseException ex)
			{
				if (ex.StatusCode == HttpStatusCode.Unauthorized && retry)
				{
					// Session has expired or changed: login and try the same request again
					Logger.Info("Session has expired - relogging in");
					await LoginAsync().ConfigureAwait(false);
					return await VtigerPostAsync<T>(parameters, false).ConfigureAwait(false);
				}
				throw;
			}
		}

		protected override HttpRequestMessage GetRequest(HttpMethod method, string uri, object? content, 
			IEnumerable<KeyValuePair<string, string>>? headers = null)
		{
			if (method == HttpMethod.Post)
			{
				// Passes the form content through unchanged; the base GetRequest is bypassed for
				// POST, so headers given here are not applied.
				return new HttpRequestMessage(method, uri) { Content = (HttpContent)content };
			}
			return base.GetRequest(method, uri, content, headers);
		}

		private FormUrlEncodedContent? BuildContent(Dictionary<string, string>? parameters)
		{
			if (parameters == null) return null;

			// Copied so that adding sessionName does not modify the caller's dictionary, which a
			// retry sends again.
			var httpParameters = new List<KeyValuePair<string, string>>(parameters);
			if (_sessionId != null)
				httpParameters.Add(new KeyValuePair<string, string>("sessionName", _sessionId));
			
			var content = new FormUrlEncodedContent(httpParameters);
			return content;
		}

		/// <summary>
		/// As per the VT specified method for acquiring an authentication token - getchallenge, then login.
		/// </summary>
		[SuppressMessage("ReSharper", "StringLiteralTypo")]
		[SuppressMessage("ReSharper", "HeapView.ClosureAllocation")]
		[SuppressMessage("ReSharper", "HeapView.ObjectAllocation")]
		[SuppressMessage("ReSharper", "UnusedVariable")]
		internal async Task LoginAsync()
		{
			// Clearing the session also stops an expired one from being attached to the login
			// request itself.
			_sessionId = null; // required for the getchallenge request
            var challenge = await VtigerGetAsync<GetChallengeResult>(
                new Dictionary<string, string> { { "operation", "getchallenge" }, { "username", _username } }).ConfigureAwait(false);
            if (string.IsNullOrEmpty(challenge.Token))
            {
                throw new UserFriendlyException("Failed to log in to Vtiger: no challenge token returned");
            }

            string key;
            using (var md5 = MD5.Create())
            {
                // The login key is the lowercase hex MD5 of the token followed by the access key,
                // always 32 characters.
                var hash = md5.ComputeHash(Encoding.ASCII.GetBytes(challenge.Token + _accessKey));
                key = string.Join("", hash.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
            }
            var auth = await VtigerPostAsync<LoginResult>(
				new Dictionary<string, string> { { "operation", "login" }, { "username", _username }, { "accessKey", key } }).ConfigureAwait(false);
			if (string.IsNullOrEmpty(auth.SessionName))
			{
				throw new UserFriendlyException("Failed to log in to Vtiger: no session id");
			}

			_sessionId = auth.SessionName;
			LoggedInUserId = auth.UserId;
			VtigerVersion = auth.VtigerVersion;
			Logger.Debug($"New session for Vtiger {auth.VtigerVersion} API v{auth.Version ?? "-"} " +
				$"at {HttpClient.BaseAddress} with user {LoggedInUserId ?? "-"}");

			// Uses the leading digits of the version, so "7.5.0" gives 7; a version that does not
			// start with a digit makes Convert.ToInt32 throw.
			if (Convert.ToInt32(new string(VtigerVersion.TakeWhile(char.IsDigit).ToArray())) < 9)
			{
				SupportsParenthesesInQueries = false;
				SupportsSync = false;
				CloudPopFormat = false;
			}
		}

        internal async Task<JObject?> GetRelatedTypesAsync(string moduleName)
        {
			var parameters = new Dictionary<string, string> 
			{ 
				{ "operation", "relatedtypes" }, { "elementType", moduleName } 
			};
			return await VtigerGetAsync<JObject>(parameters).ConfigureAwait(false);
		}

        internal async Task<JObject[]> RetrieveRelatedAsync(string moduleName, string moduleLabel, string recordId)
		{
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "retrieve_related" }, { "relatedType", moduleName }, { "relatedLabel", moduleLabel }, { "id", recordId }
			};
			// A null result would throw on ToArray rather than produce an empty array.
			return (await VtigerGetAsync<JObject[]>(parameters).ConfigureAwait(false)).ToArray();
		}

		[SuppressMessage("ReSharper", "HeapView.ObjectAllocation")]
		[SuppressMessage("ReSharper", "HeapView.ObjectAllocation.Evident")]
		internal async Task<JObject[]> QueryAsync(string query, bool allPages = false)
		{
			var allResults = new List<JObject>();
			var offset = 0;
			var parameters = new Dictionary<string, string> { { "operation", "query" } };

			// The query must be given without a semicolon in case we use the LIMIT clause
            if (allPages && query.EndsWith(";", StringComparison.Ordinal))
            {
				query = query.Substring(0, query.Length - 1);
			}

			JObject[] page;
			do
			{
				// In VT6.0 the maximum number on a page is 100. Default is 10 if neither LIMIT not top-level WHERE is present.
				parameters["query"] = allPages ? $"{query} LIMIT {offset}, 100;" : query;
				page = await VtigerGetAsync<JObject[]>(parameters).ConfigureAwait(false);
				allResults.AddRange(page);
				// The offset advances by the rows actually received, so the next page starts
				// immediately after this one.
				offset += page.Length;
			} while (allPages && page.Length >= 100); // has to continue until we get less than the maximum for this version

			return allResults.ToArray();
		}

        /// <summary>
        /// Retrieve description of Vtiger object/module type
        /// </summary>
        /// <param name="elementType">The module/object name</param>
        internal async Task<DescribeResult> DescribeAsync(string elementType)
        {
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "describe" }, { "elementType", elementType } // === module name
			};
			return await VtigerGetAsync<DescribeResult>(parameters).ConfigureAwait(false);
		}

		/// <summary>
		/// "This operation helps you to find information about available element types",
		/// that is, available Vtiger objects.
		/// </summary>
        [SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Global")]
		internal async Task<IReadOnlyDictionary<string, TypeInfo>> ListTypesAsync()
        {
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "listTypes" }, { "fieldTypeList", "null" }
			};
			var listTypesResult = await VtigerGetAsync<ListTypesResult>(parameters).ConfigureAwait(false);
			return listTypesResult.Information;
		}

		/// <summary>
		/// Create Vtiger object
		/// </summary>
		/// <param name="moduleName">e.g. "Contacts"</param>
		/// <param name="data">removed by VT Inventory Modules: "pagedata", "summary", "cboxtext", "selectedName"</param>
		internal async Task<JObject?> CreateAsync(string moduleName, JObject data)
		{
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "create" }, { "element", data.ToString() }, { "elementType", moduleName } // === module name
			};
			return await VtigerPostAsync<JObject>(parameters).ConfigureAwait(false);
		}

		/// <summary>
		/// FileId has the format: picture id field format: {customerid}x{attachmentsid}
		/// </summary>
		internal async Task<RetrieveFileResult?> RetrieveFileAsync(string pictureId)
        {
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "files_retrieve" }, { "id", pictureId } 
			};
			// The server returns an array, and only its first entry is used; if the array is empty
			// the result is null.
			return (await VtigerGetAsync<RetrieveFileResult[]>(parameters).ConfigureAwait(false)).FirstOrDefault();
		}

		internal async Task<JObject?> RetrieveAsync(string id)
        {
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "retrieve" }, { "id", id } // every Vtiger object has a unique id
			};
			return await VtigerGetAsync<JObject>(parameters).ConfigureAwait(false);
		}

		internal async Task<SyncResult?> SyncAsync(string module, long modifiedTime)
        {
			var parameters = new Dictionary<string, string>
			{
				{ "operation", "sync" }, { "elementType", module },
				{ "syncType", "application" }, { "modifiedTime", modifiedTime.ToString(CultureInfo.InvariantCulture) }
			};
			return await VtigerGetAsync<SyncResult>(parameters).ConfigureAwait(false);
		}
	}
}
