/*
 * Reports the host's call events to a remote event receiver over HTTP, authenticating with OAuth
 * tokens kept in the settings. Load reads the settings, builds two HttpClients (one for the token
 * endpoints, one for events), obtains a token and only then subscribes to the host's call-changed
 * and call-removed events. Each event is filtered, mapped to a CallStat, turned into a
 * ZalraTorEvent and merged into a per-call cache, so a call is posted only when relevant fields
 * changed. Token requests store the returned JSON in Settings, save it and set it as the Bearer
 * header on the event client; Unload detaches the handlers and empties the cache.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;
using ContactType = IXRIRIX.Domain.Models.ContactModel.ContactType;
using CrmAddin.ZalraTor.ZalraTorApi;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.ZalraTor
{
	/// <summary>
	///   Here we have some info about the addin, for example the description.
	///   The methods to load and unload the addin are described here.
	/// </summary>
	[CrmAddinDescription(Author = "Dev", Description = AddinDescription, WithEvents = true)]
	public sealed class ZalraTorAddin : CrmAddinBase
	{
		private readonly IAddinHost _host;
		/// <summary>
		/// International access prefix of the owner's country, read once from the owner's external
		/// number; it is null when any step of that chain is missing, and then GetFormattedTel
		/// leaves numbers unchanged.
		/// </summary>
		private readonly string _intlAccessCode;

		private const string AddinDescription = "ZalraTor";

		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
		private AddinHostEventHandler _eventHandler;
		private HttpClient _api;
		private HttpClient _oauth;


		/// <summary>
		/// Looks up the image set for a type once per process, because the cache is static. A
		/// missing or empty resource named "ZalraTor" plus the key falls back to the
		/// "ZalraTorAddin" set, and that fallback is also cached under the key.
		/// </summary>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
		{
			var image = ImageSet.FromResourcesOfCallingAssembly("ZalraTor" + key);
			return image?.Images?.Any() == true ? image : ImageSet.FromResourcesOfCallingAssembly("ZalraTorAddin");
		});


		public override string Description => AddinDescription;


		internal ZalraTorSettings Settings { get; private set; }
		/// <summary>
		/// Last event sent per call id; SendEventSync merges new data into it to decide whether to
		/// post, and CallRemoved drops it.
		/// </summary>
		private readonly ConcurrentDictionary<string, ZalraTorEvent> _mergedCallIdToEvent = new ConcurrentDictionary<string, ZalraTorEvent>();


		public ZalraTorAddin(string id, IAddinHost host) : base(id)
		{
			_host = host;
			_intlAccessCode = _host.OwnerContactExt?.Number?.ToPhoneNumber()?.Area?.Country?.IntAccess;
		}


		public override ICrmConfiguration CreateConfiguration() => new ZalraTorConfig(this);


		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);

			// Separate clients keep the Bearer header set on _api off the token requests, which
			// carry their own Authorization header.
			_oauth = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			_api = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));

			_api.BaseAddress = new Uri(Settings.EventReceiverUrl);
			_api.DefaultRequestHeaders.Add("AppName", Settings.AppName);
			_api.DefaultRequestHeaders.Add("AppVersion", Settings.AppVersion);
			_api.DefaultRequestHeaders.Add("ClientId", Settings.ClientId);
			_api.DefaultRequestHeaders.Add("ClientSecret", Settings.ClientSecret);


			// Test OAuth and request a new token if we do not have one
			await TestOAuthAsync().ConfigureAwait(false);

			// The token test runs before subscribing, so if it throws, Load fails with no handlers
			// attached. Clearing the cache drops merged state left from a previous load.
			_mergedCallIdToEvent.Clear();
			_eventHandler = new AddinHostEventHandler(Description, _host);
			_eventHandler.CallChanged += CallChanged;
			_eventHandler.CallRemoved += CallRemoved;
		}


		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Without storage the defaults are used and nothing is read.
			if (storage == null)
			{
				Settings = new ZalraTorSettings();
				return;
			}

			Settings = await SettingsBase.LoadAsync<ZalraTorSettings>(storage).ConfigureAwait(false);
		}


		private async Task TestOAuthAsync()
		{
			// A refresh is tried only when both tokens are present; any refresh failure is only
			// logged and falls through to requesting a new token.
			if (!string.IsNullOrEmpty(Settings.CurrentAccessToken) && !string.IsNullOrEmpty(Settings.CurrentRefreshToken))
			{
				try
				{
					await RefreshAccessTokenAsync().ConfigureAwait(false);
					return;
				}
				catch (Exception ex)
				{
					Logger.Warning("Failed to refresh access token. Requesting a new one instead. Error: " + ex.Message);
				}
			}

			// A WebException wrapped in an HttpRequestException is rethrown on its own to Load's
			// caller; other failures propagate unchanged.
			try
			{
				await GetAccessTokenAsync().ConfigureAwait(false);
			}
			catch (HttpRequestException ex) when (ex.InnerException is WebException webEx)
			{
				throw webEx;
			}
		}


		private void CallRemoved(object sender, MergedCallModel e)
		{
			try
			{
				// Every removed call is reported as Idle, without the direction and scope filters
				// that CallChanged applies, before its cache entry is removed. If sending throws,
				// the entry stays and the error is only logged.
				SendEventSync(e, CallStat.Idle);
				_mergedCallIdToEvent.TryRemove(e.Id, out _);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}


		/// <summary>
		/// Maps host call states onto the service's states; states with no mapping are not
		/// reported.
		/// </summary>
		private void CallChanged(object sender, MergedCallModel e)
		{
			// Exceptions are caught and logged so they do not leave the handler.
			try
			{
				if (!EventHelper.DirectionWanted(e.Direction, Settings.EventSettings.Direction))
				{
					Logger.Trace($"Ignoring event. Call with direction '{e.Direction}' does not match configured direction filter '{Settings.EventSettings.Direction}'.");
					return;
				}

				if (!EventHelper.ScopeWanted(e.Direction, Settings.EventSettings.Scope))
				{
					Logger.Trace($"Ignoring event. Call with direction '{e.Direction}' does not match configured scope filter '{Settings.EventSettings.Scope}'.");
					return;
				}

				// Starts as Unknown, so any CallState without a case below stays Unknown and is
				// dropped. For example, Dialing becomes Offering and Transferred becomes Idle.
				var state = CallStat.Unknown;
				switch (e.CallState)
				{
					case CallState.None:
					case CallState.Disconnected:
					case CallState.Transferred:
						state = CallStat.Idle;
						break;

					// Ringing and dialing are both reported as Offering.
					case CallState.Ringing:
					case CallState.Dialing:
						state = CallStat.Offering;
						break;

					case CallState.Connected:
						state = CallStat.Connected;
						break;

					case CallState.Network:
					case CallState.Transfering:
						state = CallStat.Offering;
						break;
				}

				if (CallStat.Unknown == state)
				{
					Logger.Trace($"Ignoring event. Call with state '{e.CallState}' does not map to a ZalraTor state.");
					return;
				}

				SendEventSync(e, state);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}


		private string GetFormattedTel(ContactModel contact)
		{
			// With UseE164Format the E.164 form is preferred and DialString is the fallback;
			// otherwise only DialString is used. Example: with access code "00", "00441234"
			// becomes "+441234"; a number that does not start with the code is returned as is.
			string num = Settings.UseE164Format ? contact?.E164 ?? contact?.DialString : contact?.DialString;

			// Remove leading international access code and put a + instead
			if (num != null && !string.IsNullOrEmpty(_intlAccessCode) && num.StartsWith(_intlAccessCode))
				num = "+" + num.Substring(_intlAccessCode.Length);

			return num;
		}


		private void SendEventSync(MergedCallModel call, CallStat state)
		{
			// Stays true for a new call, because AddOrUpdate then stores newEvent without running
			// the update delegate; for a known call it takes Update's result.
			var send = true;

			var strState = state.ToString();
			var calltype = call.Direction == CallDirection.Outgoing ? CallType.Outbound : CallType.Inbound;

			string fromType;
			string fromNumber;
			string fromName;

			string toType;
			string toNumber;
			string toName;

			// For outgoing calls the owner is the "from" side, and its internal contact wins over
			// the caller contact; incoming calls mirror this on the "to" side. The remote side's
			// type follows its contact type: Internal gives "ext", External "number" and Uri
			// "sipuser"; any other type, or no contact, gives null.
			if (call.Direction == CallDirection.Outgoing)
			{
				fromType = "ext";
				fromNumber = _host.OwnerContactInt?.DialString ?? GetFormattedTel(call.CallerContact);
				fromName = _host.OwnerContactInt?.DisplayName ?? call.CallerContact?.DisplayName;

				switch (call.CalledContact?.Type)
				{
					case ContactType.Internal:
						toType = "ext";
						break;

					case ContactType.External:
						toType = "number";
						break;

					case ContactType.Uri:
						toType = "sipuser";
						break;

					default:
						toType = null;
						break;
				}

				toNumber = GetFormattedTel(call.CalledContact);
				toName = call.CalledContact?.DisplayName;
			}
			else
			{
				switch (call.CallerContact?.Type)
				{
					case ContactType.Internal:
						fromType = "ext";
						break;

					case ContactType.External:
						fromType = "number";
						break;

					case ContactType.Uri:
						fromType = "sipuser";
						break;

					default:
						fromType = null;
						break;
				}

				fromNumber = GetFormattedTel(call.CallerContact);
				fromName = call.CallerContact?.DisplayName;

				toType = "ext";
				toNumber = _host.OwnerContactInt?.DialString ?? GetFormattedTel(call.CalledContact);
				toName = _host.OwnerContactInt?.DisplayName ?? call.CalledContact?.DisplayName;
			}

			// Every event is built with the Incoming command; the stored copy switches to
			// StateChange after its first successful post. From and FromNumber, and To and
			// ToNumber, carry the same value, and Start uses the universal sortable format.
			var newEvent = new ZalraTorEvent
			{
				Command = Command.Incoming,
				Uuid = call.Id,
				SessionId = call.UniqueId,
				PartyId = call.LocalParty?.Id,
				CallType = calltype,
				CallStat = strState,
				FromType = fromType,
				FromName = fromName,
				From = fromNumber,
				FromNumber = fromNumber,
				ToType = toType,
				ToName = toName,
				To = toNumber,
				ToNumber = toNumber,
				Start = call.StartTimeUtc.ToString("u")
			};

			// The existing entry is mutated and kept, so the object stored per call id accumulates
			// state across events.
			var mergedEvent = _mergedCallIdToEvent.AddOrUpdate(call.Id, newEvent, (cid, ev) =>
			{
				send = ev.Update(newEvent);
				return ev;
			});

			if (!send)
			{
				Logger.Trace($"Not sending call event, nothing relevant has changed: {mergedEvent}");
				return;
			}

			// Blocks the calling handler until the post and any token retry finish. Command
			// changes only after a post that did not throw, so a call whose first post failed is
			// sent as Incoming again next time.
			SendEventAsync(mergedEvent, true).GetAwaiter().GetResult();
			mergedEvent.Command = Command.StateChange;
		}


		private async Task SendEventAsync(ZalraTorEvent callEvent, bool retry = true)
		{
			Logger.Trace($"Sending event {callEvent}...");

			try
			{
				// An empty token (no OAuthJson, or no access_token in it) triggers a token request
				// before posting.
				if (string.IsNullOrEmpty(Settings.CurrentAccessToken))
					await GetAccessTokenAsync().ConfigureAwait(false);

				// Posts to the client's base address, the event receiver URL.
				var result = await _api.PostJsonForResultAsString(string.Empty, callEvent).ConfigureAwait(false);
			}
			catch (HttpResponseException hrx) when (hrx.StatusCode == HttpStatusCode.Unauthorized && retry)
			{
				// On a 401 the token is refreshed and the post is repeated once with retry false,
				// so at most two posts are made; a second 401 or any other error propagates to the
				// event handlers, which log it.
				Logger.Warning("API returned 401. Will refresh access token and retry. Response: " + hrx.Content);
				await RefreshAccessTokenAsync().ConfigureAwait(false);
				await SendEventAsync(callEvent, false).ConfigureAwait(false);
			}
		}


		private async Task GetAccessTokenAsync()
		{
			using (var content = CreateTokenRequestBody())
			{
				// Fetches a token with the client-credentials body and Basic auth from OAuthKey.
				// The parsed reply replaces OAuthJson and is saved, and its access token becomes
				// the Bearer header on _api.
				var result = await _oauth.PostContentForResultAsString(Settings.TokenUrl, content, new System.Collections.Generic.Dictionary<string, string>
				{
					["Authorization"] = "Basic " + Settings.OAuthKey	
				}).ConfigureAwait(false);

				Settings.OAuthJson = DeserializeJsonObjectOrThrow(result);
				await Settings.Save().ConfigureAwait(false);

				_api.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Settings.CurrentAccessToken);
			}
		}


		private async Task RefreshAccessTokenAsync()
		{
			using (var content = CreateTokenRequestBody())
			{
				// Same flow as GetAccessTokenAsync, but it posts to RefreshUrl and authorises with
				// the stored refresh token instead of OAuthKey.
				var result = await _oauth.PostContentForResultAsString(Settings.RefreshUrl, content, new System.Collections.Generic.Dictionary<string, string>
				{
					["Authorization"] = "Bearer " + Settings.CurrentRefreshToken
				}).ConfigureAwait(false);

				Settings.OAuthJson = DeserializeJsonObjectOrThrow(result);
				await Settings.Save().ConfigureAwait(false);

				_api.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Settings.CurrentAccessToken);
			}
		}


		/// <summary>
		/// Returns the reply as a JObject and treats a non-JSON reply as an error. Without "(Err:"
		/// in the reply, an HttpResponseException with status OK is thrown; otherwise the text
		/// after "(Err:", up to the last ")", names the error. Example: "failed (Err:WrongClient)"
		/// gives "WrongClient" and the client-details message; unknown codes appear in the generic
		/// message.
		/// </summary>
		private static JObject DeserializeJsonObjectOrThrow(string content)
		{
			try
			{
				return JObject.Parse(content);
			}
			catch (Newtonsoft.Json.JsonReaderException jex)
			{
				// The API does not use HTTP status codes for errors, so the required details are hidden inside.

				var idx = content.IndexOf("(Err:");
				if (idx == -1)
				{
					Logger.Warning($"Response did not contain valid JSON or an error code: {content}. JsonReaderException: {jex}");
					throw new HttpResponseException(HttpStatusCode.OK, content);
				}

				var err = content.Substring(idx + "(Err:".Length);
				idx = err.LastIndexOf(")");
				if (idx != -1)
					err = err.Substring(0, idx);

				if (err == "WrongCredential")
					throw new UserFriendlyException("OAuth credentials are incorrect.");

				if (err == "WrongClient")
					throw new UserFriendlyException("Client details are incorrect.");

				throw new UserFriendlyException($"An error occurred ({err}).");
			}
		}


		/// <summary>
		/// A new body is built for each request because the using blocks in the token methods
		/// dispose it.
		/// </summary>
		private FormUrlEncodedContent CreateTokenRequestBody()
		{
			return new FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>()
			{
				["grant_type"] = "client_credentials",
				["client_id"] = Settings.ClientId,
				["client_secret"] = Settings.ClientSecret
			});
		}


		public override Task Unload()
		{
			// The null check means a second Unload, or one after a failed Load, only clears the
			// cache.
			if (_eventHandler != null)
			{
				_eventHandler.CallChanged -= CallChanged;
				_eventHandler.CallRemoved -= CallRemoved;
				_eventHandler.Shutdown();
				_eventHandler = null;
			}

			_mergedCallIdToEvent.Clear();
			return Task.CompletedTask;
		}
	}
}
