/*
 * Issues Capsule CRM REST calls through a shared HttpClient and returns parsed JSON together with
 * the Link header used for paging. Every operation goes through GetApiResponse, which picks GET or
 * POST depending on whether a body is given, waits out any known rate-limit window, and retries
 * after a 429 using the delay worked out by TryGetRetryAfter. Those two methods share the field
 * _rateLimitReset, so one throttled call also holds back later calls on the same client.
 * TryGetApiSpecificException turns error bodies into user-facing exceptions. A separate static
 * helper fetches avatar images and swallows failures.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json.Linq;

namespace CrmAddin.CapsuleCrm.Api
{
	internal class CapsuleApiClient : BaseJsonApiClient
	{
		/// <summary>
		/// Local-clock instant before which requests are held back; it is set only by
		/// TryGetRetryAfter and is read before each send and after each 429.
		/// </summary>
		private DateTimeOffset _rateLimitReset;

		public CapsuleApiClient(HttpClient httpClient) : base(httpClient) { }

		private async Task<Response<T>> GetApiResponse<T>(string uri, object? content = null, int timeoutMilliseconds = 60000)
		{
			var method = content == null ? HttpMethod.Get : HttpMethod.Post;
			// A timeout of -1 means wait indefinitely; cancelAt is the latest moment this call
			// will wait for a rate-limit reset, for example 60000 ms from now by default.
			var cancelAt = timeoutMilliseconds == -1 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
			using var cts = new CancellationTokenSource(timeoutMilliseconds);
			if (_rateLimitReset > DateTimeOffset.UtcNow)
			{
				var delay = _rateLimitReset - DateTimeOffset.UtcNow;
				// If the remaining window is longer than the timeout, for example 90 s left
				// against 60000 ms, the call fails at once instead of sleeping past its own
				// deadline.
				if (timeoutMilliseconds != -1 && delay.TotalMilliseconds > timeoutMilliseconds)
				{
					Logger.Error($"[{method} {uri}] Refusing to issue API requests until rate-limit is reset at {_rateLimitReset}.");
					throw new UserFriendlyException($"API rate limit has been exceeded. Try again after {_rateLimitReset.LocalDateTime:R}.");
				}

				if (delay > TimeSpan.Zero)
				{
					Logger.Warning($"API rate-limit exceeded, delaying issuing the request for {delay} (until limit is reset at {_rateLimitReset})...");
					await Task.Delay(delay).ConfigureAwait(false);
				}
			}
			using var request = GetRequest(method, uri, content);
			// The send is cancelled through cts once timeoutMilliseconds have passed since cts was
			// created.
			using var response = await HttpClient.SendAsync(request, cts.Token).ConfigureAwait(false);
			response.RequestMessage = response?.RequestMessage ?? request; // mono bug
			// TryGetRetryAfter also updates _rateLimitReset, so the check below compares the
			// freshly computed reset with this call's deadline.
			if (TryGetRetryAfter(response, out var retryAfter))
			{
				if (_rateLimitReset > cancelAt)
				{
					Logger.Error($"[{method} {uri}] returned Too Many Requests. Time until rate-limit reset ({retryAfter}) is longer than we are willing to wait ({cancelAt - DateTime.UtcNow}).");
					throw new UserFriendlyException($"API rate limit has been exceeded. Try again after {_rateLimitReset.LocalDateTime:R}.");
				}

				Logger.Warning($"[{method} {uri}] returned Too Many Requests. Retrying in {retryAfter}...");

				await Task.Delay(retryAfter, cts.Token).ConfigureAwait(false);
				// Retries recursively with the same arguments; the new call sets up a fresh
				// timeout and again honours _rateLimitReset, repeating until a response is not 429
				// or a reset falls beyond cancelAt.
				return await GetApiResponse<T>(uri, content, timeoutMilliseconds).ConfigureAwait(false);
			}

			// Only the first Link header value is kept and is passed along with the body, so
			// GetNextAsync can find the next page in it.
			response.Headers.TryGetValues("Link", out var linkHeaderValues);
			string? linkHeader = linkHeaderValues?.FirstOrDefault();
			JObject json = await GetResult<JObject>(response).ConfigureAwait(false);
			return new Response<T>(linkHeader, json);
		}

		internal async Task<JObject> GetPartyAsync(string id)
		{
			var response = await GetApiResponse<JObject>("parties/" + id).ConfigureAwait(false);
			return response["party"]!;
		}

		internal async Task<Response<JObject[]>> GetRelatedListAsync(string type, string partyId, int perPage, int page)
		{
			var query = HttpUtility.ParseQueryString("");
			// perPage is capped at 100 and page is raised to at least 1, so perPage 250 and page 0
			// become 100 and 1.
			query["perPage"] = Math.Min(100, perPage).ToString();
			query["page"] = Math.Max(1, page).ToString();

			var response = await GetApiResponse<JObject[]>("parties/" + partyId + "/" + type + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
			return response;
		}

		internal async Task<Response<JObject[]>?> GetNextAsync(Response<JObject[]> response, int timeoutMilliseconds = 60000)
		{
			// Picks the first link that has a rel=next parameter and requests its URL as given; a
			// null result means there is no further page.
			var url = response.Links?.FirstOrDefault(link => link.Parameters.Any(p => p.Item1 == "rel" && p.Item2 == "next"))?.Url;
			return string.IsNullOrEmpty(url) ? null : await GetApiResponse<JObject[]>(url!, timeoutMilliseconds: timeoutMilliseconds).ConfigureAwait(false);
		}

		internal async Task<Site> GetSiteAsync()
		{
			var response = await GetApiResponse<Site>("site").ConfigureAwait(false);
			return response["site"]!;
		}

		protected override bool TryGetRetryAfter(HttpResponseMessage response, out TimeSpan delay)
		{
			// https://developer.capsulecrm.com/v2/overview/rate-limits
			if (429 != (int)response.StatusCode)
			{
				// Only status 429 is treated as a rate-limit response.
				delay = default(TimeSpan);
				return false;
			}

			// The reset time is relative to the server clock, taken from the HTTP date of the response.

			DateTimeOffset now = response.Headers?.Date ?? DateTimeOffset.UtcNow;
			// Despite the name, this is the skew between the server and local clocks: a server
			// Date of 12:00:05 against a local 12:00:00 gives +5 s.
			var maxDelaySeconds = now - DateTimeOffset.UtcNow;

			if (!response.Headers.TryGetValues("X-RateLimit-Reset", out var resetSecondsHeaderValues)
			    || !resetSecondsHeaderValues.Any()
			    || !long.TryParse(resetSecondsHeaderValues.First(), out var resetSeconds))
			{
				Logger.Warning("API did not return X-RateLimit-Reset header, or header was not in Unix time seconds. Defaulting to 10 seconds.");
				_rateLimitReset = DateTimeOffset.UtcNow.AddSeconds(10);
			}
			else
			{
				// Moves the server-clock reset onto the local clock: with that +5 s skew, a reset
				// at server time 12:00:35 becomes local 12:00:30, a 30 s delay.
				_rateLimitReset = DateTimeOffset.FromUnixTimeSeconds(resetSeconds) - maxDelaySeconds;
			}

			delay = _rateLimitReset - DateTimeOffset.UtcNow;
			// A reset that has already passed still returns true, with a 1 s delay, so the caller
			// waits before retrying.
			if (TimeSpan.Zero >= delay)
			{
				Logger.Debug("API returned X-RateLimit-Reset header value that would result in no delay. Defaulting to 1 second instead.");
				delay = TimeSpan.FromSeconds(1);
			}

			return true;
		}

		internal async Task<Response<JObject[]>> SearchPartiesAsync(string q, int page, int maxPerPage)
		{
			var query = HttpUtility.ParseQueryString("");
			query["q"] = q;
			query["perPage"] = Math.Min(maxPerPage, 100).ToString();
			query["page"] = Math.Max(1, page).ToString();

			var response = await GetApiResponse<JObject[]>("parties/search?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
			return response;
		}

		internal async Task<JObject> CreatePartyAsync(JObject party)
		{
			var json = new JObject(new JProperty("party", party));
			var response = await GetApiResponse<JObject>("parties", json).ConfigureAwait(false);
			return response["party"]!;
		}

		internal async Task<JObject> CreateEntryAsync(Entry entry)
		{
			// Drop sub-second precision:
			entry.EntryAt -= TimeSpan.FromTicks(entry.EntryAt.Ticks % TimeSpan.TicksPerSecond);

			// After the trim, 10:15:30.750 becomes 10:15:30; the entry is serialised and wrapped
			// under an "entry" property for the POST.
			var json = new JObject(new JProperty("entry", JObject.FromObject(entry)));

			var response = await GetApiResponse<JObject>("entries", json).ConfigureAwait(false);
			return response["entry"]!;
		}

		protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
		{
			// When exactly one error is listed, its message is used; otherwise the top-level
			// message is used with its first letter upper-cased. The method always returns true,
			// so every error response becomes a UserFriendlyException that wraps the original.
			var error = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResponse>(hrx.Content);

			string message = "";
			if (error.Errors?.Length == 1)
			{
				message = error.Errors[0].Message;
			}

			if (string.IsNullOrEmpty(message))
			{
				if (error.Message.Length > 1)
					error.Message = char.ToUpper(error.Message[0]) + error.Message.Substring(1);
				message = error.Message;
			}

			apiException = new UserFriendlyException(message, hrx);
			return true;
		}

		internal async Task<Response<JObject[]>> ListPartiesAsync(bool deleted, DateTime sinceUtc, int perPage, int page, int timeoutMilliseconds)
		{
			var query = HttpUtility.ParseQueryString("");
			query["perPage"] = perPage.ToString();
			query["page"] = page.ToString();
			// Unlike the other list calls, perPage and page are passed here without clamping;
			// since is written as UTC with a literal Z using the invariant culture.
			query["since"] = sinceUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

			// deleted switches the request to the /deleted listing instead of the main parties
			// list.
			var response = await GetApiResponse<JObject[]>("parties" + (deleted ? "/deleted" : "") + "?" + query.XamarinSafeQueryToString(), timeoutMilliseconds: timeoutMilliseconds).ConfigureAwait(false);
			return response;
		}
	}

	/// <summary>
	/// Downloads avatar images with its own static HttpClient, which logs traffic to the data log
	/// only in verbose mode.
	/// </summary>
	internal static class CapsuleAvatarDownloader
	{
		private static readonly HttpClient _avatarClient = HttpClientFactory.Default.CreateHttpClient(inner => new HttpClientLoggingHandler2(inner ?? new HttpClientHandler(), /* request: */ (string request) =>
			{
				if (UcEnvironment.Verbose) DataLogger.Log("Capsule CRM#Avatars", DataDirection.Request, request);
			},
			/* response: */ (string response) =>
			{
				if (UcEnvironment.Verbose) DataLogger.Log("Capsule CRM#Avatars", DataDirection.Response, response);
			}
		));

		/// <remarks>Will return null on any error</remarks>
		internal static async Task<RawImage?> GetAvatarAsync(Uri uri)
		{
			try
			{
				// These URLs get null back without any request being made.
				if ("facehub.appspot.com".Equals(uri.Host, StringComparison.OrdinalIgnoreCase)
				    || uri.AbsolutePath.IndexOf("/theme/default/images/avatar/", StringComparison.OrdinalIgnoreCase) > -1)
				{
					return null;
				}

				byte[] bytes = await _avatarClient.GetByteArrayAsync(uri).ConfigureAwait(false);
				// An empty body is treated as no image.
				return bytes.Length == 0 ? null : new RawImage(bytes);
			}
			catch (Exception e)
			{
				Logger.Exception(e);
				return null;
			}
		}
	}
}
