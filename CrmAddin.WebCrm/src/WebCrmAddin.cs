/*
 * Connects an address-book add-in to a CRM web service. Load reads the stored settings, upgrades
 * them, builds the enabled organisation and person record types and creates the REST client, so
 * Load must finish before any search, action or save. Search runs on every record type in parallel
 * and pages the merged result. Actions either open a record page in the browser, built from the
 * record id, or create a phone activity through the client. Save only creates new persons and
 * organisations, and it writes colon-separated ids that URL building and activity creation later
 * parse back.
 */
using CrmAddin.WebCrm.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

namespace CrmAddin.WebCrm
{
	/// <summary>
	/// Contacts can be added but the edit flag is off, which matches Save: it throws for any record
	/// that already has an id.
	/// </summary>
	[CrmAddinDescription(Author = "GALRIVEX",
		Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class WebCrmAddin : CrmAddinBase, IActionFeature, IActivityActionFeature,
		ICursorFeature, IModifyFeature, ISearchFeature
	{
		private const string AddinDescription = "webCRM";

		/// <summary>
		/// Shared by all instances and keyed by image type name, so each name is looked up in
		/// resources once per process, and a fallback result is cached under that name too.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		/// <summary>
		/// These plural names are offered by the configuration and accepted by Load and the cursor;
		/// they are also the default selection when no record types are stored.
		/// </summary>
		internal static string[] SupportedRecordTypeNames { get; } = {
			OrganisationRecordType.PluralName, PersonRecordType.PluralName
		};

		/// <summary>
		/// Looks for a resource set named after the type, e.g. "WebCrmActivity" for "Activity".
		/// When that set is null or has no images, it uses the general add-in set instead.
		/// </summary>
		internal static ImageSet GetImage(string type)
		{
			return _cachedImages.GetOrAdd(type, key =>
			{
				var iconSet = ImageSet.FromResourcesOfCallingAssembly("WebCrm" + key);
				if (iconSet?.Images?.Any() != true) iconSet = ImageSet.FromResourcesOfCallingAssembly("WebCrmAddin");
				return iconSet;
			});
		}

		#region Properties

		/// <inheritdoc />
		public override string Description => AddinDescription;

		/// <summary>
		/// Assigned in Load and null until then; RecordTypes, Client and the cursor all read it.
		/// </summary>
		internal WebCrmSettings Settings { get; private set; }

		/// <summary>
		/// Created at the end of Load with the stored app token; every query and record creation
		/// goes through it.
		/// </summary>
		internal RestClient Client { get; private set; }

		#endregion Properties

		#region Constructors

		/// <inheritdoc />
		public WebCrmAddin(string id) : base(id)
		{
		}

		#endregion Constructors

		#region Methods

		/// <inheritdoc />
		public override ICrmConfiguration CreateConfiguration()
		{
			return new WebCrmConfig(this);
		}

		/// <inheritdoc />
		public override async Task Load(IKeyValueStorage storage)
		{
			// Settings must exist before the upgrade and before the record types and client are
			// built from them below.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			// Names are matched case-insensitively. Unknown names map to null and are filtered
			// out, so a stored list with stray entries yields only the known types.
			RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
			{
				if (etn.Equals(OrganisationRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new OrganisationRecordType(this);
				if (etn.Equals(PersonRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new PersonRecordType(this);
				return null;
			}).Where(rt => rt != null);

			// The HTTP client gets a logging handler before it is handed to the REST client.
			Client = await RestClient.CreateRestClientAsync(HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch)), Settings.AppToken).ConfigureAwait(false);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Without storage the add-in runs on default settings rather than failing.
			if (storage != null)
			{
				Settings = await WebCrmSettings.LoadAsync(storage).ConfigureAwait(false);
			}
			else
			{
				Settings = new WebCrmSettings();
			}
		}

		private async Task UpgradeSettingsAsync()
		{
			// Settings below version 1 are set to version 1 and saved at once; only the version
			// number changes here.
			if (1 > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");

				Settings.Version = 1;

				await Settings.Save().ConfigureAwait(false);
			}
		}

		/// <inheritdoc />
		public override Task Unload()
		{
			return Task.CompletedTask;
		}

		#endregion Methods

		#region Search

		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			// A null request yields an empty array rather than an exception.
			if (searchParameters == null) return Array.Empty<AddressBookRecord>();

			// Each record type searches at the same time, and the results are flattened and
			// grouped by record type id.
			var results = from rec in await Task.WhenAll(from rt in RecordTypes
														 select ((CrmRecordType)rt).SearchAsync(searchParameters)).ConfigureAwait(false)
						  from abr in rec
						  orderby abr.Type.Id
						  select abr;

			// Paging is applied after merging: Offset 20 and Count 10 return items 20 to 29 of the
			// combined list.
			return results.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
		}

		#endregion Search

		#region Actions

		/// <summary>
		/// A null record, a record of another kind, or an address-book record whose type is not a
		/// CrmRecordType gets an empty array.
		/// </summary>
		public AddinAction[] GetActions(AddinRecord record)
		{
			var actions = new List<AddinAction>();
			if (record != null)
			{
				if (record is AddressBookRecord abr)
				{
					if (!(abr.Type is CrmRecordType crt)) return actions.ToArray();

					if (crt.SupportsShowRecord)
					{
						// The URL is worked out now from the record id, and it is null when the id
						// has no known prefix.
						actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
						{
							DisplayText = "Show " + crt.Name,
							ImageSet = GetImage(crt.Name)
						});
					}

					if (crt.SupportsShowRecordInEditMode)
					{
						actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true))
						{
							DisplayText = "Show " + crt.Name + " in edit mode",
							ImageSet = GetImage(crt.Name)
						});
					}

					if (crt.SupportsCreatePhoneActivity)
					{
						// Call actions carry no URL; DoActivityAction carries them out.
						actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
						{
							DisplayText = "Create phone activity",
							ImageSet = GetImage("Activity")
						});
					}

					if (crt.SupportsCreatePhoneActivityAndShow)
					{
						actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
						{
							DisplayText = "Create and show phone activity",
							ImageSet = GetImage("Activity")
						});
					}

					if (crt.SupportsCreatePhoneActivityAndEdit)
					{
						actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
						{
							DisplayText = "Create and edit phone activity",
							ImageSet = GetImage("Activity")
						});
					}
				}
				else if (record is ActivityRecord)
				{
					// Activities always get both the view and the edit action, with no type flags
					// checked.
					actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
					{
						DisplayText = "Show activity",
						ImageSet = GetImage("Activity")
					});
					actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true))
					{
						DisplayText = "Show activity in edit mode",
						ImageSet = GetImage("Activity")
					});
				}
			}

			return actions.ToArray();
		}

		/// <summary>
		/// Only the two show actions are handled here. A null action, or any other name including
		/// the phone-activity ones, throws NotSupportedException.
		/// </summary>
		public Task DoAction(AddinAction addinAction)
		{
			if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal)) return ShowRecord(addinAction.Record);
			if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal)) return ShowRecord(addinAction.Record, true);

			throw new NotSupportedException();
		}

		/// <summary>
		/// Runs synchronously; the returned task only fits the async action interface.
		/// </summary>
		private static Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
		{
			if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));

			var url = GetPopUrl(addinRecord, showInEditMode);
			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Maps a typed id to a view page. For example, "Person:5:12" gives Persons/PersonView.aspx
		/// with ActionType=view and eId=5, so only the first key is used. An id that is null, has
		/// no colon or has an unknown prefix gives null.
		/// </summary>
		private static string GetPopUrl(AddinRecord addinRecord, bool editMode)
		{
			if (addinRecord?.Id == null) return null;

			// Parsing an empty string gives an empty query collection; its ToString URL-encodes
			// the pairs added below.
			var queryString = HttpUtility.ParseQueryString("");
			queryString["ActionType"] = editMode ? "edit" : "view";

			var parts = addinRecord.Id.Split(':');
			if (parts.Length < 2) return null;

			string path;
			switch (parts[0])
			{
				case "Organisation":
					path = "Organisations/OrganisationView.aspx";
					queryString["orgId"] = parts[1];
					break;
				case "Person":
					path = "Persons/PersonView.aspx";
					queryString["eId"] = parts[1];
					break;
				case "Activity":
					path = "Activities/ActivityView.aspx";
					queryString["eId"] = parts[1];
					break;
				default:
					Logger.Warning($"Do not know how to pop id '{addinRecord.Id}'");
					return null;
			}

			return $"https://app.webcrm.com/MainMenu/{path}?{queryString}";
		}

		#endregion Actions

		#region Activity Actions

		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Activities can only be made from a call object for an address-book record; anything
			// else throws before the action name is checked.
			if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord record)) throw new NotSupportedException();

			if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal)) return CreatePhoneActivity(record, callActivity);
			if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal)) return CreatePhoneActivity(record, callActivity, true);
			if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal)) return CreatePhoneActivity(record, callActivity, true, true);

			throw new NotSupportedException();
		}

		/// <summary>
		/// Parses the record id into the keys the activity needs, posts the activity to the
		/// Activities endpoint, and can open the new record at once. The returned id has the form
		/// GetPopUrl understands.
		/// </summary>
		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
		{
			#region Assign organisation id and person id

			// Ids follow the forms Save produces. "Organisation:12" gives orgId 12 and leaves
			// personId at 0; "Person:5:12" gives personId 5 and orgId 12.
			var parts = record.Id.Split(':');

			long personId = 0;
			long orgId;

			if ("Organisation" == parts[0])
			{
				if (parts.Length < 2) throw new ArgumentException("Invalid organisation id.");

				// long.Parse throws on keys that are not numbers, so a malformed id fails here
				// before any request is sent.
				orgId = long.Parse(parts[1]);
			}
			else if ("Person" == parts[0])
			{
				if (parts.Length < 3) throw new ArgumentException("Invalid person id.");

				personId = long.Parse(parts[1]);
				orgId = long.Parse(parts[2]);
			}
			else
			{
				throw new ArgumentException("Invalid record id.");
			}

			#endregion

			// The subject goes through Truncate(100) below; this warning only logs that it
			// happens.
			if (call.Subject.Length > 100) Logger.Warning("Call subject is too long and will be truncated to 100 characters.");

			var json = JObject.FromObject(new
			{
				ActivityTypeId = 0,
				ActivityDate = call.Start,
				ActivitySubject = call.Subject.Truncate(100),
				ActivityOrganisationId = orgId,
				ActivityPersonId = personId,
				ActivityStatus = call.Completed ? "Completed" : "Active"
			});

			// The numeric id returned by the service becomes the "Activity:" id of the result.
			long id = await Client.AddRecordAsync("Activities", json).ConfigureAwait(false);

			var result = new ActivityRecord(this, "Activity:" + id);
			if (showAfterCreate) await ShowRecord(result, showInEditMode).ConfigureAwait(false);

			return result;
		}

		#endregion Activity Actions

		#region Modify

		/// <summary>
		/// Builds a blank record by converting an empty JSON object with the type found by id. If
		/// that type is not a WebCrmRecordType, the cast throws.
		/// </summary>
		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			return ((WebCrmRecordType)FindAddressBookRecordTypeById(typeId)).GetAddressBookRecordFromJson(new JObject());
		}

		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));

			var rt = (WebCrmRecordType)addressBookRecord.Type;
			// Only records without an id are accepted, so this method creates records and never
			// updates them.
			if (addressBookRecord.Id != null) throw new NotSupportedException("Updating records is not supported.");

			rt.EnsureRequiredFieldsAreSet(addressBookRecord);
			// The record is given the type's empty id before it is turned into JSON.
			var json = rt.GetJsonFromAddressBookRecord(addressBookRecord.AssignId(rt.EmptyAbrId));

			if (rt is PersonRecordType)
			{
				Logger.Debug("Searching for organisation id for new contact");
				// Finds the organisation whose name matches the company name with LIKE. Single
				// quotes are doubled so the name stays inside one quoted literal, and only one row
				// of the first page is asked for.
				var result = await Client.QueryAsync("SELECT OrganisationId FROM Organisation WHERE OrganisationName LIKE '" + addressBookRecord.CompanyName.Replace("'", "''") + "'", 1, 1).ConfigureAwait(false);

				long orgId;
				// With no match, a new organisation is created under the company name, so a later
				// contact of that company finds it.
				if (result.Count == 0)
				{
					Logger.Info("Creating new organisation named '" + addressBookRecord.CompanyName + "' for new contact");
					orgId = await Client.AddRecordAsync("Organisations", JObject.FromObject(new
					{
						OrganisationId = 0,
						OrganisationName = addressBookRecord.CompanyName
					})).ConfigureAwait(false);
					Logger.Debug($"Created new organisation {orgId} for new contact");
					json["PersonOrganisationId"] = orgId;
				}
				else
				{
					orgId = (long)result[0]["OrganisationId"];
					Logger.Debug($"Found organisation {orgId} for new contact");
					json["PersonOrganisationId"] = orgId;
				}

				// The person is linked to the organisation by id, so the name field is removed
				// before posting.
				json.Remove("OrganisationName");
				var id = await Client.AddRecordAsync("Persons", json).ConfigureAwait(false);
				// The id keeps both keys, e.g. "Person:5:12", because CreatePhoneActivity needs
				// the organisation key.
				return addressBookRecord.AssignId($"Person:{id}:{orgId}");
			}

			if (rt is OrganisationRecordType)
			{
				var id = await Client.AddRecordAsync("Organisations", json).ConfigureAwait(false);
				return addressBookRecord.AssignId("Organisation:" + id);
			}

			// Any other WebCrmRecordType ends here.
			throw new NotSupportedException("Only Persons and Organisations can be created.");
		}

		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new NotSupportedException();
		}

		#endregion Modify

		#region Cursor

		/// <summary>
		/// The cursor can deliver only the changes since its last run, not just full loads.
		/// </summary>
		public bool SupportsDelta => true;

		public ICursor GetCursor(CursorParameters p)
		{
			// Null parameters throw at once rather than inside the cursor.
			return new WebCrmCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
		}

		#endregion Cursor
	}
}
