/*
 * Connects the phone client's CRM framework to a Freshdesk account through its REST API: contact
 * search, related tickets, contact creation and call logging. Load must run first; it reads and
 * upgrades the settings, builds the record types, creates the HTTP client from the configured
 * domain and API key, and asks the server for the signed-in agent's id. Once loaded, the action
 * list offers choices per record. The chosen action is handled by DoActivityAction, which creates
 * a ticket, a timeline activity or a ticket note. Some actions then open the matching Freshdesk
 * page in the browser using the stored web base URL.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Freshdesk.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Freshdesk
{
	[CrmAddinDescription(Author = "ABC", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class FreshdeskAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
	{
		/// <summary>
		/// Scheme and host of the Freshdesk site with no trailing slash, set in LoadClient; every
		/// browser link is built by appending a path such as "/a/" to it.
		/// </summary>
		private string _webUrl;
		/// <summary>
		/// Id of the agent the API key belongs to, read once in Load and set as the agent on
		/// tickets created from calls.
		/// </summary>
		private long _myAgentId;
		private readonly TicketRecordType _ticketType;

		private const string AddinDescription = "Freshdesk";
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
		/// <summary>
		/// Image sets are cached per type key for the lifetime of the process, so each resource
		/// lookup runs once per key. A type-specific resource whose image list is empty is replaced
		/// by the shared "FreshdeskAddin" resource.
		/// </summary>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
		{
			var img = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
			if (!img?.Images?.Any() == true)
				img = ImageSet.FromResourcesOfCallingAssembly("FreshdeskAddin");
			return img;
		});

		public override string Description => AddinDescription;
		internal FreshdeskSettings Settings { get; private set; }
		internal FreshdeskApiClient Client { get; private set; }

		public FreshdeskAddin(string id) : base(id)
		{
			_ticketType = new TicketRecordType(this);
		}

		public override ICrmConfiguration CreateConfiguration() => new FreshdeskConfig(this);

		/// <summary>
		/// Order matters: the settings must exist before the upgrade and before LoadClient reads
		/// the domain and key, and the agent lookup needs the client that LoadClient creates.
		/// </summary>
		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			// A single contact record type is registered, with tickets as its related data type;
			// DoAbrActivityAction relies on it being the first entry.
			RecordTypes = new[] { new ContactRecordType(this, new[] { _ticketType }) };

			LoadClient();
			_myAgentId = await GetMyAgentIdAsync().ConfigureAwait(false);
		}

		private void LoadClient()
		{
			// Create HttpClient
			var httpClient = HttpClientFactory.Default.CreateHttpClient(handler => CreateLoggingHttpHandler(handler));
			// Basic authentication is built from the configured API key joined by a colon to a
			// fixed literal, UTF-8 encoded and Base64'd.
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.ApiKey + ":Venus")));

			string uriString = Settings.Domain;
			if (!uriString.Any(c => c == '.'))
				uriString = uriString + ".freshdesk.com";

			if (uriString.IndexOf("://") == -1)
				uriString = @"https://" + uriString;

			// Ensure URI uses https and contains an "api" path segment
			var uriBuilder = new UriBuilder(uriString) { Scheme = "https" };
			if (!uriBuilder.Path.Split('/').Contains("api", StringComparer.Ordinal))
				uriBuilder.Path = uriBuilder.Path.StripSuffix("/") + "/api/v2/";
			else
				uriBuilder.Path = uriBuilder.Path.AddSuffix("/");

			httpClient.BaseAddress = uriBuilder.Uri;
			Client = new FreshdeskApiClient(httpClient);
			_webUrl = uriBuilder.Uri.GetLeftPart(UriPartial.Authority).StripSuffix("/"); // Remove trailing slash for easy appending later on
		}

		private async Task<long> GetMyAgentIdAsync()
		{
			var json = await Client.WhoAmIAsync().ConfigureAwait(false);
			// The log name is the contact's name when the response has one, otherwise the account
			// type; the id must be present, or the cast throws and Load fails.
			var name = (string)json["contact"]?["name"] ?? (string)json["type"];
			var id = (long)json["id"];
			Logger.Info($"Authenticated as: {name} (agent #{id})");
			return id;
		}
		#region Settings
		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			Settings = storage == null
				? new FreshdeskSettings()
				: await FreshdeskSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Settings below version 1 are stamped as version 1 and saved right away, so the upgrade
		/// runs once per stored configuration.
		/// </summary>
		private async Task UpgradeSettingsAsync()
		{
			if (Settings.Version < 1)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = 1;
				await Settings.Save().ConfigureAwait(false);
			}
		}
		#endregion

		public override Task Unload() => Task.CompletedTask;

		/// <summary>
		/// Image fields may still hold a pending Task&lt;RawImage&gt;; each one is awaited and
		/// replaced by its image, so callers receive finished pictures.
		/// </summary>
		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
			{
				if (field.Value is Task<RawImage> task)
					field.Value = await task.ConfigureAwait(false);
			}
		}

		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			if (searchParameters == null)
				return Array.Empty<AddressBookRecord>();

			// All record types are searched in parallel. Offset and Count are then applied to the
			// combined list, not to each type separately.
			var results = await Task.WhenAll(RecordTypes.Select(rt => ((CrmRecordType)rt).SearchAsync(searchParameters))).ConfigureAwait(false);
			var records = results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);

			// records is a lazy query over arrays that are already complete, so the photo pass and
			// the final ToArray see the same record objects. A failed photo load is only logged
			// and does not drop the record.
			if (searchParameters.WithPictures)
				await Task.WhenAll(records.Select(async abr =>
				{
					try
					{
						await AwaitPhotosAsync(abr).ConfigureAwait(false);
					}
					catch (Exception ex)
					{
						Logger.Exception(ex);
					}
				})).ConfigureAwait(false);

			return records.ToArray();
		}

		public Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null)
				throw new ArgumentNullException(nameof(addinRecord));

			var popUrl = GetPopUrl(addinRecord);
			Platform.Current.OpenUrlInBrowser(popUrl);

			return Task.CompletedTask;
		}

		private string GetPopUrl(AddinRecord addinRecord) => _webUrl + "/a/" + addinRecord.Id;

		public AddinAction[] GetActions(AddinRecord record)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));

			switch (record)
			{
				case AddressBookRecord abr:
					return GetAbrActions(abr);
				case RelatedDataRecord rdr:
					return GetRdrActions(rdr);
				default:
					throw new NotSupportedException($"Record type '{record.GetType().Name}' not supported");
			}
		}

		/// <summary>
		/// Records whose type is not a CrmRecordType get no actions. Otherwise the list always has
		/// show, create activity, create ticket in edit mode and log on timeline, in that order,
		/// plus a note action when the contact has a ticket.
		/// </summary>
		private AddinAction[] GetAbrActions(AddressBookRecord abr)
		{
			if (!(abr.Type is CrmRecordType type))
				return Array.Empty<AddinAction>();

			var actions = new List<AddinAction>
			{
				new AddinAction(abr, "ShowRecord", AddinActionKind.Default, abr.Id == null ? null : GetPopUrl(abr)) { DisplayText = $"Show {type.Name}", ImageSet = GetImage(type.Name) }
			};
			// The same "CreatePhoneActivity" action id is labelled to match what
			// DoAbrActivityAction will do with it under this setting.
			if (Settings.CreatePhoneActivityActionIsCreateTicket)
			{
				actions.Add(new AddinAction(abr, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create a new ticket", ImageSet = GetImage("Ticket") });
			}
			else
			{
				actions.Add(new AddinAction(abr, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Log activity on timeline", ImageSet = GetImage("Timeline") });
			}

			// Add create ticket action after create activity action
			actions.Add(new AddinAction(abr, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, abr.Id == null ? null : $"{_webUrl}/a/tickets/new?contactId={abr.Id.Substring(9)}")
			{
				DisplayText = "Create a new ticket in edit mode",
				ImageSet = GetImage("Ticket")
			});
			actions.Add(new AddinAction(abr, "CreatePhoneActivityOnTimeline", AddinActionKind.CallAction, null) { DisplayText = "Log activity on timeline and show", ImageSet = GetImage("Timeline") });

			if (TryGetAddNoteAction(abr, out var action))
				actions.Add(action);

			return actions.ToArray();
		}

		/// <summary>
		/// The ticket lookup blocks on the async call through Task.Run, because building actions is
		/// synchronous. Only one ticket is requested and the first one returned is used. Any error
		/// is logged and simply leaves out the note action.
		/// </summary>
		private bool TryGetAddNoteAction(AddressBookRecord contact, out AddinAction action)
		{
			try
			{
				var contactId = contact.Id?.Substring(9);
				if (contactId == null)
				{
					action = null;
					return false;
				}

				var tickets = Task.Run(() => Client.GetTicketsAsync(contactId, 1, false)).ConfigureAwait(false).GetAwaiter().GetResult();
				if (tickets.Length == 0)
				{
					action = null;
					return false;
				}

				var ticketId = (long)tickets[0]["id"];
				// The ticket id is carried in the action name after '#', e.g.
				// "CreatePhoneActivityOnTicket#42". DoAbrActivityAction reads back everything
				// after the first '#'.
				action = new AddinAction(contact, $"CreatePhoneActivityOnTicket#{ticketId}", AddinActionKind.CallAction, null)
				{
					DisplayText = $"Add a note to Ticket #{ticketId} ({tickets[0]["subject"]}) and show",
					ImageSet = GetImage("Note")
				};
				return true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				action = null;
				return false;
			}
		}

		/// <summary>
		/// Only ticket records get actions. Both note actions map to AddNoteAsync in
		/// DoRdrActivityAction, and only the "AndShow" variant opens the browser.
		/// </summary>
		private AddinAction[] GetRdrActions(RelatedDataRecord rdr)
		{
			if (rdr.Type.Id != _ticketType.Id)
				return Array.Empty<AddinAction>();

			return new[]
			{
				new AddinAction(rdr, "ShowRecord", AddinActionKind.Default, rdr.Id == null ? null : GetPopUrl(rdr)) { DisplayText = "Show Ticket", ImageSet = rdr.Icon },
				new AddinAction(rdr, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Add note to Ticket", ImageSet = GetImage("Note") },
				new AddinAction(rdr, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) { DisplayText = "Add note to Ticket and show", ImageSet = GetImage("Note") }
			};
		}

		/// <summary>
		/// ShowRecord is the only action handled without a call; a null action or any other name
		/// throws NotSupportedException.
		/// </summary>
		public Task DoAction(AddinAction addinAction)
		{
			if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record);

			throw new NotSupportedException();
		}

		public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// The call type is checked before the action, so a non-call activity throws
			// NotSupportedException even when addinAction is null.
			if (!(call is CallActivityObject callActivity))
				throw new NotSupportedException("Only call activities are supported.");

			if (addinAction == null)
				throw new ArgumentNullException(nameof(addinAction));

			if (addinAction.Record is AddressBookRecord)
				return await DoAbrActivityAction(addinAction, callActivity).ConfigureAwait(false);
			else if (addinAction.Record is RelatedDataRecord)
				return await DoRdrActivityAction(addinAction, callActivity).ConfigureAwait(false);

			throw new NotSupportedException("Only address book records and related data records are supported");
		}

		private async Task<AddinRecord> DoAbrActivityAction(AddinAction addinAction, CallActivityObject callActivity)
		{
			var abr = addinAction.Record as AddressBookRecord;
			// Only records of the first registered type (the contact type) are accepted. The first
			// nine characters of the record id are dropped, and the rest must parse as a numeric
			// contact id.
			if (abr.Type.Id != RecordTypes.First().Id)
				throw new NotSupportedException("Given address book record type is not supported.");

			if (!long.TryParse(abr.Id.Substring(9), out var contactId))
				throw new FormatException($"Could not parse address book record id '{abr.Id}' as a Freshdesk contact id");

			// The plain create action returns the new ticket record when tickets are configured.
			// When it logs a timeline activity it returns null, because there is no record to
			// show.
			if ("CreatePhoneActivity".Equals(addinAction.Action, StringComparison.Ordinal))
			{
				if (Settings.CreatePhoneActivityActionIsCreateTicket)
				{
					return await CreateTicketAsync(contactId, callActivity).ConfigureAwait(false);
				}
				await CreateActivityAsync(contactId, callActivity).ConfigureAwait(false);
				return null;
			}
			else if ("CreatePhoneActivityAndShow".Equals(addinAction.Action, StringComparison.Ordinal))
			{
				var url = $"{_webUrl}/a/tickets/new?contactId={contactId}";
				Platform.Current.OpenUrlInBrowser(url);
				return null;
			}
			else if (addinAction.Action.StartsWith("CreatePhoneActivityOnTicket#", StringComparison.Ordinal))
			{
				// Everything after the first '#' is passed on unparsed as the ticket id. A ticket
				// record with id "tickets/{id}" is then built so ShowRecord can open it.
				var ticketId = addinAction.Action.Substring(addinAction.Action.IndexOf('#') + 1);
				await AddNoteAsync(ticketId, callActivity).ConfigureAwait(false);

				var ticket = new RelatedDataRecord(_ticketType, "tickets/" + ticketId);
				await ShowRecord(ticket).ConfigureAwait(false);
				return ticket;
			}
			else if ("CreatePhoneActivityOnTimeline".Equals(addinAction.Action))
			{
				await CreateActivityAsync(contactId, callActivity).ConfigureAwait(false);
				await ShowRecord(abr).ConfigureAwait(false);
				return abr;
			}

			throw new NotSupportedException("Given action is not supported.");
		}

		private async Task<AddinRecord> DoRdrActivityAction(AddinAction addinAction, CallActivityObject call)
		{
			var rdr = addinAction.Record as RelatedDataRecord;
			if (rdr.Type.Id != _ticketType.Id)
				throw new NotSupportedException("Given related data record type is not supported.");

			// The id must be "tickets/" (eight characters) followed by at least one more
			// character, so Substring(8) below yields a non-empty ticket id.
			if (!rdr.Id.StartsWith("tickets/") || rdr.Id.Length < (8 + 1))
				throw new FormatException($"Could not parse related data record id '{rdr.Id}' as a Freshdesk ticket id");

			// The prefix match covers both "CreatePhoneActivity" and "CreatePhoneActivityAndShow";
			// both add a note, and only the exact "AndShow" name opens the ticket.
			if (addinAction.Action.StartsWith("CreatePhoneActivity"))
			{
				await AddNoteAsync(rdr.Id.Substring(8), call).ConfigureAwait(false);
				if (addinAction.Action == "CreatePhoneActivityAndShow")
					await ShowRecord(addinAction.Record).ConfigureAwait(false);
				return rdr;
			}

			throw new NotSupportedException("Given action is not supported.");
		}

		private async Task CreateActivityAsync(long contactId, CallActivityObject call)
		{
			// The subject is split at its first colon into title and detail, e.g. "Inbound: Order
			// question" gives "Inbound" and " Order question". Without a colon both parts use the
			// whole subject. They go through SafeTrim with 30 and 150. An end time is sent only
			// for completed calls.
			var splitSubject = call.Subject.Split(new[] { ':' }, 2);
			await Client.CreateContactActivityAsync(contactId, splitSubject[0].SafeTrim(30), call.Start, (splitSubject.Length > 1 ? splitSubject[1] : call.Subject).SafeTrim(150), call.Completed ? new Optional<string>((call.Start + call.Duration).ToString("dd MMM yyyy, hh:mm tt")) : null).ConfigureAwait(false);
		}

		private async Task<RelatedDataRecord> CreateTicketAsync(long contactId, CallActivityObject call)
		{
			// The description is HTML-encoded and each newline becomes "<br/> ", so the text keeps
			// its line breaks in the ticket body. The ticket is assigned to the authenticated
			// agent.
			var ticket = await Client.CreateTicketAsync(contactId, call.Subject, HttpUtility.HtmlEncode(call.Description).Replace(Environment.NewLine, "<br/> "), source: 3, agentId: _myAgentId).ConfigureAwait(false);
			return _ticketType.GetRelatedDataRecordFromJson(ticket);
		}

		internal async Task AddNoteAsync(string ticketId, CallActivityObject call)
		{
			// The note body starts with an underlined heading, followed by the call description
			// encoded the same way as ticket descriptions.
			var jsonString = "<u>Phone call</u><br/>" + HttpUtility.HtmlEncode(call.Description).Replace(Environment.NewLine, "<br/> ");
			await Client.AddNoteAsync(ticketId, jsonString).ConfigureAwait(false);
		}

		/// <summary>
		/// Empty records are built by parsing an empty JSON object, so fields take whatever
		/// defaults the record type produces for missing values.
		/// </summary>
		public AddressBookRecord CreateEmptyRecord(string typeId) => ((CrmRecordType)FindAddressBookRecordTypeById(typeId)).GetAddressBookRecordFromJson(new JObject());

		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
				throw new ArgumentNullException(nameof(addressBookRecord));

			// Only new records can be saved; a record that already has an id is rejected, since
			// editing is not offered.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
				throw new NotSupportedException();

			var recType = (CrmRecordType)addressBookRecord.Type;
			recType.EnsureRequiredFieldsAreSet(addressBookRecord);

			var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

			// Look up or create the company and assign its ID before contact save
			json.Remove("company_id");
			if (!string.IsNullOrWhiteSpace(addressBookRecord.CompanyName))
			{
				var companyId = 0L;

				// Find existing company of that name
				if ((await Client.CompaniesAutoCompleteAsync(addressBookRecord.CompanyName).ConfigureAwait(false)).TryGetValue("companies", out var companies)
					&& companies.Type == JTokenType.Array
					&& ((JArray)companies).Count > 0)
				{
					foreach (var company in companies)
					{
						// Only a case-insensitive exact name match among the autocomplete results
						// counts. A partial match leaves companyId at 0, which leads to a new
						// company being created.
						if (addressBookRecord.CompanyName.Equals((string)company["name"], StringComparison.OrdinalIgnoreCase))
						{
							companyId = (long)company["id"];
							break;
						}
					}
				}

				// Create company if we didn't find an appropriate result
				if (companyId == 0)
				{
					var abrCompanyJson = await Client.CreateCompanyAsync(new JObject(new JProperty("name", addressBookRecord.CompanyName))).ConfigureAwait(false);
					companyId = (long)abrCompanyJson["id"];
				}
				json["company_id"] = companyId;
			}

			json = await Client.CreateContactAsync(json).ConfigureAwait(false);
			// The record returned is rebuilt from the server's response, so it carries the new id
			// and any values the server filled in.
			addressBookRecord = recType.GetAddressBookRecordFromJson(json);
			return addressBookRecord;
		}

		public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

		public bool SupportsDelta => true;
		/// <summary>
		/// A null parameter object throws at once instead of inside the cursor.
		/// </summary>
		public ICursor GetCursor(CursorParameters p) => new FreshdeskCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
		{
			if (!(record is AddressBookRecord))
				throw new NotSupportedException("Only related data of Address Book Records is supported.");
			else if (relatedDataTypes == null || relatedDataTypes.Length != 1 || relatedDataTypes[0].Id != _ticketType.Id)
				throw new NotSupportedException("The only related data type supported is Tickets.");

			// Get tickets of the contact
			var json = await Client.GetTicketsAsync(record.Id.Substring(9), limit + offset, includeDescription: true).ConfigureAwait(false);
			return json.Skip(offset).Take(limit).Select(j => _ticketType.GetRelatedDataRecordFromJson(j)).ToArray();
		}

		public async Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
		{
			if (relatedDataTypes == null || relatedDataTypes.Length != 1 || relatedDataTypes[0].Id != "Tickets")
				throw new NotSupportedException("The only related data type supported is Tickets.");

			// Every ticket for the email address is requested, because the date filter below can
			// only run after the tickets are loaded.
			var json = await Client.GetTicketsByEmailAddressAsync(search.EmailAddress, int.MaxValue, includeDescription: true).ConfigureAwait(false);
			var tkts = json.Select(j => _ticketType.GetRelatedDataRecordFromJson(j));
			// All fetched tickets are filtered to the inclusive date range before Skip and Take are applied.
			tkts = tkts.Where(t => t.DateTimeUtc >= search.StartDate && t.DateTimeUtc <= search.EndDate).Skip(search.Offset).Take(search.Count);
			return tkts.ToArray();
		}
	}
}
