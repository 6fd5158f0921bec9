using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Clio
{
	/// <summary>
	/// Describes the ClioAddin class.
	/// </summary>
	[CrmAddinDescription(Author = "Jane Doe", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class ClioAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
	{
		/// <summary>
		/// Cache for control type images.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		/// <summary>
		/// The contact entity type used for searching and converting contacts.
		/// </summary>
		internal static readonly Api.ContactEntityType _Contacts = new Api.ContactEntityType();

		/// <summary>
		/// The addin description.
		/// </summary>
		private const string AddinDescription = "Clio";

		/// <summary>
		/// The authenticated user.
		/// </summary>
		private Api.ContactEntity _me;

		/// <summary>
		/// Constructor for each Clio instance.
		/// </summary>
		/// <param name="id">Each instantiation of the Addin gets a uniquie instance ID.</param>
		/// <param name="webServer">OAuth endpoint for this addin instance</param>
		public ClioAddin(string id, IWebServerExtensibility webServer, IAddinHost host) : base(id)
		{
			Host = host;
			WebServer = webServer;
		}

		/// <summary>
		/// OAuth client that identifies us to Clio and stores tokens.
		/// </summary>
		private OAuthClient _oauth;

		/// <summary>
		/// Get a specific image set in the whole addin. These are not loaded onto individual control types, but
		/// cached in the addin for efficiency.
		/// </summary>
		/// <param name="type">The type of image set to get.</param>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
		{
			// Never return null; return the main addin image set as a fallback for specific imagesets we don't have.
			ImageSet imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
			// A set with no images counts as missing, and the general addin image set is used
			// instead. The result is cached per key, so a fallback stays in place for the life of
			// the process.
			return imageSet?.Images?.Any() == true ? imageSet : ImageSet.FromResourcesOfCallingAssembly(nameof(ClioAddin));
		});

		/// <summary>
		/// Create the oauth client for the Clio API and the initial negotiation at addin load time if tokens are not stored.
		/// </summary>
		internal static OAuthClient CreateOAuthClient(string baseUrl, string clientId, string clientSecret, IWebServerExtensibility webServer, OAuthResult tokens)
		{
			return new OAuthClient(AddinDescription, ImageSet.FromResourcesOfCallingAssembly(nameof(ClioAddin)), IsRefreshRequired)
			{
				ClientId = clientId,
				ClientSecret = clientSecret,
				AuthorizationEndpoint = new Uri($"{baseUrl.TrimEnd('/')}/oauth/authorize"),
				ExpiresInMilliseconds = false,
				GrantType = "authorization_code",
				RedirectEndpoint = new Uri("clio/", UriKind.Relative),
				ResponseMethod = OAuthResponseMethod.LocalServer,
				TokenEndpoint = new Uri($"{baseUrl.TrimEnd('/')}/oauth/token"),
				Tokens = tokens,
				WebServer = webServer,
				ExtraParameters = new Dictionary<string, string>(1) { ["redirect_on_decline"] = "true" }
			};
		}

		/// <summary>
		/// Determine whether the given HTTP response indicates to the caller that a token refresh is required.
		/// </summary>
		/// <param name="response">The response to check.</param>
		/// <param name="cancellationToken">A cancellation token for the check.</param>
		/// <returns>Whether a refresh is required.</returns>
		internal static Task<bool> IsRefreshRequired(HttpResponseMessage response, CancellationToken cancellationToken)
			=> Task.FromResult(HttpStatusCode.Unauthorized == response.StatusCode);

		// helper method to get a phone number in the correct format
		internal static string GetSearchTel(PhoneNumber num, string format)
		{
			// Matching ignores case, so "e.164" selects E164. An unknown format falls back to Tel,
			// and a null format throws here.
			switch (format.ToUpperInvariant())
			{
				// use E164 where possible
				case "E.164":
					return num?.E164;

				case "DISPLAY FORMAT":
					return num?.DisplayTel;

				case "DIAL FORMAT":
					return num?.DialString;

				default:
					return num?.Tel;
			}
		}
		/// <summary>
		/// Gets or sets the settings that stored for this Clio instance.
		/// </summary>
		internal ClioSettings Settings { get; private set; }

		/// <summary>
		/// Gets the web server for the host.
		/// </summary>
		internal IWebServerExtensibility WebServer { get; }

		/// <summary>
		/// Gets the Clio API client.
		/// </summary>
		internal Api.ApiClient Client { get; private set; }

		/// <summary>
		/// The type description which the host uses to display the addin.
		/// </summary>
		public override string Description => AddinDescription;

		/// <summary>
		/// Create the instance options.
		/// </summary>
		/// <returns></returns>
		public override ICrmConfiguration CreateConfiguration() => new ClioConfig(this);

		/// <summary>
		/// The information about the host to which the Addin is connected.
		/// </summary>
		internal IAddinHost Host { get; }

		/// <summary>
		/// Load async.
		/// </summary>
		/// <param name="storage">The storage holding the settings.</param>
		/// <returns>A task that completes when the addin is loaded.</returns>
		public override async Task Load(IKeyValueStorage storage)
		{
			// The order matters. Settings must be loaded before they can be upgraded, and the
			// client reads Url, ClientId and Tokens from the upgraded settings. Record types
			// depend on EnabledEntityTypeNames.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			await InitializeClientAsync().ConfigureAwait(false);
			InitializeRecordTypes();
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			Settings = storage == null ? new ClioSettings() : await ClioSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			// Settings below version 1 are raised to 1 and saved once. Later loads skip this step.
			if (1 > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = 1;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		private async Task InitializeClientAsync()
		{
			// Stored tokens are parsed as JSON. Load fails if Settings.Tokens is not valid JSON
			// text.
			_oauth = CreateOAuthClient(Settings.Url, Settings.ClientId, Settings.ClientSecret, WebServer, new OAuthResult(null, Newtonsoft.Json.Linq.JObject.Parse(Settings.Tokens), null));
			// Every token refresh is written back to storage, so the next load starts with the
			// latest tokens.
			_oauth.TokensChanged += async (sender, e) =>
			{
				Settings.Tokens = _oauth.Tokens.Json.ToString();
				await Settings.Save().ConfigureAwait(false);
			};

			// Each request gets an access token from the OAuth client. A response that
			// IsRefreshRequired flags, which is a 401, triggers a retry through RetryRequired.
			HttpClient httpClient = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(CreateLoggingHttpHandler(hch), _oauth.RetryRequired, _oauth.GetAccessTokenAsync));
			Client = new Api.ApiClient(httpClient, Settings.Url);
			// Load waits for this network call. If the user cannot be fetched, Load fails.
			_me = await Client.WhoAmIAsync().ConfigureAwait(false);
		}

		private void InitializeRecordTypes()
		{
			List<AddressBookRecordType> recordTypes = new List<AddressBookRecordType>();

			// Both people and companies share the same set of related record type instances.
			Api.ClioRelatedRecordType[] relatedTypes = new Api.ClioRelatedRecordType[]
			{
				new Api.ClioRelatedMattersRecordType(this),
				new Api.ClioRelatedCommsRecordType(this),
				new Api.ClioRelatedConversationsRecordType(this),
				new Api.ClioRelatedNotesRecordType(this),
				new Api.ClioRelatedDocsRecordType(this),
				new Api.ClioRelatedBillsRecordType(this),
			};

			if (Settings.EnabledEntityTypeNames.Contains("People"))
			{
				recordTypes.Add(new AddressBookRecordType(this, "Person", "Person", true, false, relatedTypes, false));
			}

			if (Settings.EnabledEntityTypeNames.Contains("Companies"))
			{
				recordTypes.Add(new AddressBookRecordType(this, "Company", "Company", true, false, relatedTypes, false));
			}

			RecordTypes = recordTypes;
		}


		/// <summary>
		/// The unload async.
		/// </summary>
		/// <returns>The Task.</returns>
		public override Task Unload() => Task.CompletedTask;

		/// <summary>
		/// Wait for all image promises on all fields that have them.
		/// </summary>
		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			foreach (AddressBookField field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
			{
				if (field.Value is Task<RawImage> image)
				{
					// Resolve image promise
					field.Value = await image.ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Search for Phones, Persons and Organisations.
		/// </summary>
		/// <param name="searchParameters">Parameters object holding search attributes.</param>
		/// <returns>A collection of <see cref="AddressBookRecord" />.</returns>
		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			if (searchParameters == null)
			{
				return Array.Empty<AddressBookRecord>();
			}

			IEnumerable<CrmEntity> result = await _Contacts.SearchAsync(this, searchParameters).ConfigureAwait(false);

			AddressBookRecord[] records = result.Select(e => _Contacts.CreateAbrFromEntity(this, e)).ToArray();
			if (searchParameters.WithPictures)
			{
				// The try only catches exceptions thrown synchronously when the task is started. A
				// faulted photo task still makes the whole WhenAll, and so the search, fail.
				await Task.WhenAll(records.Select(abr =>
				{
					try
					{
						return AwaitPhotosAsync(abr);
					}
					catch (Exception ex)
					{
						Logger.Exception(ex);
						return Task.CompletedTask;
					}
				})).ConfigureAwait(false);
			}
			return records;
		}

		/// <summary>
		/// Open a browser window and load the record.
		/// </summary>
		/// <param name="addinRecord"></param>
		/// <param name="showInEditMode"></param>
		/// <returns></returns>
		public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
		{
			if (addinRecord == null)
			{
				throw new ArgumentNullException(nameof(addinRecord));
			}

			string url = GetPopUrl(addinRecord, showInEditMode);
			if (url == null)
			{
				throw new NotSupportedException();
			}

			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Build the address for the record.
		/// </summary>
		/// <param name="record">The record to ask for its URL.</param>
		/// <param name="editMode">Whether to open the record in edit mode.</param>
		/// <returns>A URL if available, or <code>null</code>.</returns>
		private string GetPopUrl(AddinRecord record, bool editMode)
		{
			// Without an id there is no record to open, and ShowRecord turns this null into
			// NotSupportedException.
			if (record?.Id == null)
			{
				return null;
			}

			if (record is RelatedDataRecord rdr && rdr.Type is Api.ClioRelatedRecordType type)
			{
				// Related records know how to build their own URLs
				return type.GetPopUrl(rdr.Id, editMode);
			}

			// We can build contact record show/edit urls
			string url = Settings.Url + "/nc/#/contacts/" + record.Id;
			if (editMode)
			{
				url += "/edit";
			}

			return url;
		}

		/// <summary>
		/// Get action display fragments the host environment can match to settings and present to the enduser as context actions.
		/// </summary>
		/// <param name="addinRecord"></param>
		/// <returns></returns>
		public AddinAction[] GetActions(AddinRecord addinRecord)
		{
			List<AddinAction> actions = new List<AddinAction>();

			if (addinRecord != null)
			{
				if (addinRecord is AddressBookRecord abr)
				{
					if (_Contacts.SupportsShowRecord)
					{
						actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), default(AddinActionKind), GetPopUrl(addinRecord, false))
						{
							DisplayText = $"Show {abr.Type.Name}",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name),
						});
					}
					if (_Contacts.SupportsShowRecordInEditMode)
					{
						actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", default(AddinActionKind), GetPopUrl(addinRecord, true))
						{
							DisplayText = $"Show {abr.Type.Name} in edit mode",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name),
						});
					}
					if (_Contacts.SupportsCreatePhoneActivity)
					{
						actions.Add(new AddinAction(addinRecord, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null)
						{
							DisplayText = "Create phone log",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly("ClioCall"),
						});
					}
					if (_Contacts.SupportsCreatePhoneActivityAndShow)
					{
						actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
						{
							DisplayText = "Create and show phone log",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly("ClioCall"),
						});
					}
					if (_Contacts.SupportsCreatePhoneActivityAndEdit)
					{
						actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null)
						{
							DisplayText = "Create and edit phone log",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly("ClioCall"),
						});
					}
				}
				else if (addinRecord is RelatedDataRecord rdr && rdr.Type is Api.ClioRelatedRecordType type)
				{
					if (type.SupportsShow)
					{
						actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), default(AddinActionKind), GetPopUrl(rdr, false))
						{
							DisplayText = $"Show {rdr.Type.Name}",
							ImageSet = rdr.Icon,
						});
					}

					if (type.SupportsEdit)
					{
						actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", default(AddinActionKind), GetPopUrl(rdr, true))
						{
							DisplayText = $"Show {rdr.Type.Name} in edit mode",
							ImageSet = rdr.Icon,
						});
					}
				}

			}
			return actions.ToArray();
		}

		/// <summary>
		/// Execute a context action.
		/// </summary>
		/// <param name="addinAction">The context action as provided by the addin in the host.</param>
		/// <returns>A task that completes when the action was executed.</returns>
		public Task DoAction(AddinAction addinAction)
		{
			// Only the show and edit-mode actions run here. The create-phone-log actions go
			// through DoActivityAction.
			return addinAction?.Action is nameof(ShowRecord)
				? ShowRecord(addinAction.Record)
				: addinAction?.Action is "ShowRecordInEditMode"
					? ShowRecord(addinAction.Record, true)
					: throw new NotImplementedException();
		}

		/// <summary>
		/// Execute a context action. This handles manually overridden call logs if your addin uses the iActivityActionFeature.
		/// </summary>
		/// <param name="addinAction">The action that was executed.</param>
		/// <param name="call">The call log that came in either via Automatic logging or via manual logging.</param>
		/// <returns>An awaitable <see cref="AddinRecord" />.</returns>
		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Both a call activity and an address book record are required. Anything else is
			// refused before the action name is checked.
			if (!(call is CallActivityObject coa && (addinAction?.Record is AddressBookRecord abr)))
			{
				throw new NotSupportedException();
			}

			// Only CreatePhoneActivity is handled. The "AndShow" and "AndEdit" variants offered by
			// GetActions are rejected here.
			return addinAction?.Action is nameof(CreatePhoneActivity)
				? CreatePhoneActivity(abr, coa)
				: throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
		{
			// Parse the remote ID of the entity the call is logged against
			long remoteId = long.Parse(record.Id, System.Globalization.CultureInfo.InvariantCulture);

			// Parse the id of the authenticated user
			if (!long.TryParse(_me.GetId(), out long myId))
			{
				Logger.Error($"Cannot determine user id for Communication record. '{_me.GetId()}' is not a valid number.");
			}

			Api.CommunicationParty receiver = new Api.CommunicationParty();
			Api.CommunicationParty sender = new Api.CommunicationParty();

			// Direction decides which side holds the remote contact and which side holds the
			// authenticated user. The remote party carries no Type, while the user party is marked
			// "User".
			if (CallDirection.Outgoing == call.Direction)
			{
				// If the call is outbound, the remote party is the receiver of the message
				receiver.Id = remoteId;
				sender.Id = myId;
				sender.Type = "User";
			}
			else if (CallDirection.Incoming == call.Direction)
			{
				// If the call is inbound, the remote party is the sender of the message
				sender.Id = remoteId;
				receiver.Id = myId;
				receiver.Type = "User";
			}
			else
			{
				throw new ArgumentException("Cannot log call as direction is neither incoming nor outgoing.", nameof(call));
			}

			// Create a new comm then a new time entry linked to the comm
			Api.ApiClient client = Client;
			// The comm is inserted first because the time entry needs its Id to link back to it.
			// If the time-entry insert then fails, the comm is already saved.
			Api.Communication comm = await client.InsertCommunicationAsync(new Api.Communication
			{
				Body = call.Description,
				Date = call.Start.ToString("O"),
				ReceivedAt = call.Start.ToString("O"),
				Subject = call.Subject,
				User = myId == 0 ? null : new Api.CommunicationParty { Id = myId, Type = "User" },
				Senders = sender.Id == 0 ? null : new[] { sender },
				Receivers = receiver.Id == 0 ? null : new[] { receiver }
			}).ConfigureAwait(false);

			Api.TimeEntry te = new Api.TimeEntry
			{
				Communication = new Api.Communication { Id = comm.Id },
				Date = call.Start,
				Quantity = call.Duration.TotalSeconds,
				User = new Api.CommunicationParty { Id = myId, Type = "User" }
			};

			await Client.InsertTimeEntryActivityAsync(te).ConfigureAwait(false);
			// Assumes the API returned an Id. Value throws if comm.Id is null.
			return new Api.CommRecord(this, comm.Id.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Get an empty record that can be used in the insert call, to prefill values the host system calculates.
		/// </summary>
		/// <param name="typeId">The type id of the record we want.</param>
		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			Api.ContactEntity entity = new Api.ContactEntity { Type = typeId };
			return _Contacts.CreateAbrFromEntity(this, entity);
		}

		/// <summary>
		/// Insert record into addin system.
		/// </summary>
		/// <param name="addressBookRecord">Record that will be saved.</param>
		/// <returns>Saved record.</returns>
		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
			{
				throw new ArgumentNullException(nameof(addressBookRecord));
			}

			// Prohibit update
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
			{
				throw new NotSupportedException();
			}

			// This assumes the contact entity type returns an Api.ContactEntity. Any other type
			// becomes null here and fails on the Company access.
			Api.ContactEntity entity = _Contacts.CreateEntityFromAbr(addressBookRecord) as Api.ContactEntity;

			// Handle related company
			if (entity.Company != null)
			{
				// The company name is trimmed before searching. A blank or missing name yields
				// null without calling the API.
				entity.Company.Id = await FindOrCreateCompanyAsync(addressBookRecord.CompanyName?.Trim()).ConfigureAwait(false);
				if (entity.Company.Id == null)
				{
					// Don't fail the whole operation because we cannot link a company
					Logger.Error($"Cannot link new contact named '{addressBookRecord.ContactName}' to a company named '{addressBookRecord.CompanyName}'.");
				}
			}

			// The contact is saved even when no company id was found.
			Api.ContactEntity savedEntity = await Client.InsertContactAsync(entity).ConfigureAwait(false);

			return _Contacts.CreateAbrFromEntity(this, savedEntity);
		}

		private async Task<long?> FindOrCreateCompanyAsync(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			long companyId = 0;
			// Asks for up to 100 companies. An exact match beyond the first 100 partial matches is
			// not seen, and a duplicate stub company is created instead.
			foreach (Api.ContactEntity contact in await Client.SearchContactsAsync(name, 100, 0, false, "Company").ConfigureAwait(false))
			{
				// Clio does partial match searches so confirm we found an exact match & search again for next exact match if not
				if ("Company" == contact.Type && name.Equals(contact.Name?.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					// The first exact name match ends the search, whether or not its id parses. An
					// unparsable id leaves companyId at 0, so a new stub company is created.
					if (long.TryParse(contact.GetId(), out companyId))
					{
						break;
					}
					else
					{
						Logger.Warning("Could not parse id '" + contact.GetId() + "' of company '" + contact.Name + "'");
						break;
					}
				}
			}

			// An id of 0 is treated as "not found".
			if (companyId == 0)
			{
				// We didn't find a company to relate this contact to; create a stub company record
				Api.ContactEntity entity = new Api.ContactEntity { Type = "Company", Name = name };
				Api.ContactEntity savedEntity = await Client.InsertContactAsync(entity).ConfigureAwait(false);

				// Returns null when the new company's id does not parse. The caller then logs the
				// problem and saves the contact without a company link.
				if (!long.TryParse(savedEntity.GetId(), out companyId))
				{
					return null;
				}
			}

			return companyId;
		}

		/// <summary>
		/// Delete a record.
		/// </summary>
		public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

		/// <summary>
		/// Currently not handling deltas.
		/// </summary>
		public bool SupportsDelta { get { return false; } }

		/// <summary>
		/// A null parameter is rejected before a cursor is built.
		/// </summary>
		public ICursor GetCursor(CursorParameters p) => new ClioCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

		/// <summary>
		/// Query for related records and collate the results.
		/// </summary>
		/// <param name="record">The base record.</param>
		/// <param name="relatedDataTypes">Types we want related records for.</param>
		/// <param name="offset">Skip this many results.</param>
		/// <param name="limit">Fetch at most this many results.</param>
		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
		{
			List<RelatedDataRecord> results = new List<RelatedDataRecord>();

			foreach (RelatedDataRecordType rdrType in relatedDataTypes)
			{
				// A failure in one related type is logged and the loop moves to the next type. One
				// failing endpoint therefore never empties the whole result.
				try
				{
					if (!(rdrType is Api.ClioRelatedRecordType crrType))
					{
						Logger.Warning("Ignoring request for unsupported related data type: " + rdrType.Id);
						continue;
					}

					// Asks each type only for what is still needed to fill the requested window.
					// With offset 10, limit 5 and 8 results so far, the next type is asked for 7
					// records, because items before the offset must be fetched before they can be
					// skipped.
					IEnumerable<RelatedDataRecord> rdrs = await crrType.GetRelatedRecordsAsync(record.Id, offset + limit - results.Count).ConfigureAwait(false);
					results.AddRange(rdrs);
					// Stops querying further types once the window is covered. The result order
					// follows the order of relatedDataTypes, so a later type can be crowded out
					// entirely.
					if (results.Count > offset + limit)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					Logger.Error($"Failed to get related {rdrType.Id}: {ex}");
				}
			}

			// Skipping and taking happen after collation, so the offset and limit apply to the
			// combined list, not to each type.
			return results.Skip(offset).Take(limit).ToArray();
		}

		/// <summary>
		/// Get the related records to the given record with criteria.
		/// </summary>
		/// <param name="search">Criteria to search on.</param>
		/// <param name="relatedDataTypes">Types we want related records for.</param>
		/// <returns>An awaitable <see cref="AddinRecord" />.</returns>
		public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
		{
			Logger.Error("The Clio addin doesn't support searching for related data by email address.");
			return Task.FromResult(Array.Empty<AddinRecord>());
		}
	}
}
