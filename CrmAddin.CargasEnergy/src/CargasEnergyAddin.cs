/*
 * Adds a CRM integration that searches customer records, offers show and phone-activity actions on
 * them, and creates new customers and phone notes through a REST client. Load must run first: it
 * reads and upgrades the settings, registers the single customer record type, and builds the
 * client from those settings, which every later call relies on. Record ids have the form Type/Id
 * (notes add a third part, the customer id), so GetPopUrl and CreatePhoneActivity split them on
 * '/' to pick the browser URL or the bare id the API expects. Images are cached in a static map
 * shared by all instances.
 */
namespace CrmAddin.CargasEnergy
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Threading.Tasks;
	using Api;
	using Newtonsoft.Json.Linq;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Exceptions;
	using IXRIRIX.Common.Extensions;
	using IXRIRIX.Common.Graphics;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Networking;
	using IXRIRIX.Common.Platform;
	using IXRIRIX.Common.Storage;

	/// <summary>
	/// CRM Addin for Cargas Energy.
	/// </summary>
	[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class CargasEnergyAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, IModifyFeature, ISearchFeature
	{
		/// <summary>
		/// Cargas Energy Addin description.
		/// </summary>
		private const string AddinDescription = "Cargas Energy";

		/// <summary>
		/// The cargas client.
		/// </summary>
		internal CargasEnergyRestClient Client { get; private set; }

		/// <summary>
		/// Keyed by image type name; static, so one cache serves every addin instance for the life
		/// of the process.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		/// <summary>
		/// GetOrAdd builds an entry only on first request for a key. The lookup uses a fixed prefix
		/// plus the key, and when the result holds no images it falls back to the set named after
		/// this class.
		/// </summary>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type,
			key =>
			{
				var imageSet = ImageSet.FromResourcesOfCallingAssembly("CargasEnergy" + key);
				return imageSet?.Images?.Any() == false ? ImageSet.FromResourcesOfCallingAssembly(nameof(CargasEnergyAddin)) : imageSet;
			});

		/// <inheritdoc/>
		public override string Description => AddinDescription;

		internal CargasEnergySettings Settings { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CargasEnergyAddin"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public CargasEnergyAddin(string id)
			: base(id)
		{
		}

		/// <inheritdoc/>
		public override ICrmConfiguration CreateConfiguration() => new CargasEnergyConfig(this);

		/// <summary>
		/// Builds a new client whose HTTP handler logs traffic, using the settings' base URL and
		/// key; the config page also calls this with settings that are not yet saved.
		/// </summary>
		internal CargasEnergyRestClient CreateClient(CargasEnergySettings settings) => new CargasEnergyRestClient(HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch)), settings.ApiBaseUrl, settings.ApiKey);

		/// <inheritdoc/>
		public override async Task Load(IKeyValueStorage storage)
		{
			// Settings must exist before the upgrade step reads their version and before the
			// client below is built from them.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			_ = RecordTypes = new CustomerRecordType[] { new(this) };

			Client = CreateClient(Settings);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Without storage, defaults are used.
			Settings = storage == null ? new CargasEnergySettings() : await CargasEnergySettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			// Only raises the version to 1 and persists it, so later loads skip this branch.
			if (Settings.Version < 1)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");

				Settings.Version = 1;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		/// <inheritdoc/>
		public override Task Unload() => Task.CompletedTask;

		/// <inheritdoc/>
		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			// Every record type is searched at once; WhenAll keeps results in RecordTypes order,
			// and Offset and Count then page across the merged list. With two types returning 10
			// records each, Offset 5 and Count 10 yield records 6 to 15 of the concatenation.
			return searchParameters is null
				? Array.Empty<AddressBookRecord>()
				: (
					from nested in await Task.WhenAll(from rt in RecordTypes
													  select (rt as CrmRecordType).SearchAsync(searchParameters)).ConfigureAwait(false)
					from rec in nested
					select rec
				).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
		}

		/// <inheritdoc/>
		public AddinAction[] GetActions(AddinRecord record)
		{
			List<AddinAction> ret = new List<AddinAction>();
			// A null record, or an address book record whose type is not a CrmRecordType, yields
			// an empty array; otherwise each action is added only if the record type supports it.
			if (record != default)
			{
				if (record is AddressBookRecord abRecord)
				{
					if (abRecord.Type is not CrmRecordType rt)
					{
						return ret.ToArray();
					}

					if (rt.SupportsShowRecord)
					{
						// The pop URL is computed now and is null for records without an id.
						ret.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
						{
							DisplayText = "Show " + rt.Name,
							ImageSet = GetImage(rt.Name),
						});
					}

					if (rt.SupportsCreatePhoneActivity)
					{
						ret.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null)
						{
							DisplayText = "Create phone activity",
							ImageSet = GetImage("Call"),
						});
					}

					if (rt.SupportsCreatePhoneActivityAndShow)
					{
						ret.Add(new AddinAction(record, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction, null)
						{
							DisplayText = "Create and show phone activity",
							ImageSet = GetImage("Call"),
						});
					}
				}
				else if (record is CustomerNoteRecordType cnRecord)
				{
					ret.Add(new AddinAction(cnRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
					{
						DisplayText = "Show phone activity",
						ImageSet = GetImage("Call"),
					});
				}
			}

			return ret.ToArray();
		}

		/// <inheritdoc/>
		public Task DoAction(AddinAction addinAction)
		{
			// Only the show action is handled here; the phone-activity actions go through
			// DoActivityAction.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record);
			}

			throw new NotImplementedException();
		}

		private Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null)
			{
				throw new ArgumentNullException(nameof(addinRecord));
			}

			string url = GetPopUrl(addinRecord);
			// A null URL means no id or an unknown type prefix, so there is nothing to open.
			if (url == null)
			{
				throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
			}

			Platform.Current.OpenUrlInBrowser(url);

			return Task.CompletedTask;
		}

		private string GetPopUrl(AddinRecord addinRecord)
		{
			if (addinRecord == null)
			{
				throw new ArgumentNullException(nameof(addinRecord));
			}

			// A null id returns null instead of throwing, letting GetActions build a show action
			// before a record is saved.
			if (addinRecord.Id == null)
			{
				// New records don't seem to have an ID
				return null;
			}

			// Expects Type/Id; for CustomerNote a third part holds the owning customer id, which
			// is what the notes page is opened with.
			string[] idParts = addinRecord.Id.Split('/');
			string type = idParts[0];
			string id = idParts[1];
			switch (type)
			{
				case "Customer":
					return $"https://crm-portal.example/cargasenergy/Customer/Customer.aspx?CustomerID={id}#ContentPage=Summary&";
				case "CustomerNote":
					string customerId = idParts[2];
					return $"https://crm-portal.example/cargasenergy/Customer/Customer.aspx?CustomerID={customerId}#ContentPage=Notes&";
				default:
					return null;
			}
		}

		/// <inheritdoc/>
		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Both the call and an address book record are required before the action name is
			// matched.
			if (call is not CallActivityObject callActivity || addinAction?.Record is not AddressBookRecord addressBookRecord)
			{
				throw new NotSupportedException();
			}

			if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return CreatePhoneActivity(addressBookRecord, callActivity);
			}
			else if (AddinAction.CommonActions.CreatePhoneActivityAndShow.Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return CreatePhoneActivity(addressBookRecord, callActivity, true);
			}

			throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
		{
			// Strips the type prefix, e.g. "Customer/123" gives "123", which the API takes as
			// CustomerID.
			string actualId = record.Id.Split('/')[1];
			var newContactNoteParam = new
			{
				UserName = Settings.Username,
				Subject = call.Subject,
				CustomerID = actualId,
				CarranceNoteDateTime = call.Start.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture),
				CarranceNoteType = "Phone Call"
			};
			var retCustomerNoteRes = await Client.CreateEntity("CreateCustomerNote", JObject.FromObject(newContactNoteParam)).ConfigureAwait(false);

			// The note is built from the id in the response plus the customer id, so GetPopUrl can
			// later find the customer page.
			var newContactNotes = new CustomerNoteRecordType(this, (string)retCustomerNoteRes["ResponseValues"]["bCustomerNoteID"], actualId);
			if (showAfterCreate)
			{
				await ShowRecord(newContactNotes).ConfigureAwait(false);
			}

			return newContactNotes;
		}

		/// <inheritdoc/>
		public AddressBookRecord CreateEmptyRecord(string typeId) => (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());

		/// <inheritdoc/>
		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
			{
				throw new ArgumentNullException(nameof(addressBookRecord));
			}

			// Only new records without an id can be saved; editing existing ones is rejected.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
			{
				throw new NotSupportedException();
			}

			var recType = addressBookRecord.Type as CrmRecordType;
			// Validation runs before any request is sent.
			recType.EnsureRequiredFieldsAreSet(addressBookRecord);

			JObject crmParams = recType.GetJsonFromAddressBookRecord(addressBookRecord);

			// Always sending default CRM values
			crmParams["UserName"] = Settings.Username;
			// Defaults from settings override whatever the record holds for these fields.
			crmParams["CustomerSince"] = "";
			crmParams["CustomerType"] = Settings.DefaultCustomerType;
			crmParams["Division"] = Settings.DefaultDivison;

			// Clean up the fields to make sure we send proper values
			crmParams["PhoneNumber"] = Convert.ToString(crmParams["PhoneNumber"])?.DigitsOnly();
			// Each name and the email pass through SafeTrim with a limit of 255.
			crmParams["FirstName"] = Convert.ToString(crmParams["FirstName"]).SafeTrim(255);
			crmParams["LastName"] = Convert.ToString(crmParams["LastName"]).SafeTrim(255);
			crmParams["Email"] = Convert.ToString(crmParams["Email"]).SafeTrim(255);

			var ret = await Client.CreateEntity("CreateCustomer", crmParams).ConfigureAwait(false);
			var newId = (string)ret["ResponseValues"]["CustomerID"];
			// The new id gets the same Customer/ prefix that search results carry, so show actions
			// work on it.
			return new AddressBookRecord(recType, "Customer/" + newId, addressBookRecord.Fields);
		}

		/// <inheritdoc/>
		public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();
	}
}
