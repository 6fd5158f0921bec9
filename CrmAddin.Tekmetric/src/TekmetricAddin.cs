using CrmAddin.Tekmetric.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Tekmetric
{
	[CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class TekmetricAddin : CrmAddinBase
		, IActionFeature
		, IActivityActionFeature
		, ICursorFeature
		, IModifyFeature
		, ISearchFeature
	{
		private const string AddinDescription = "Tekmetric";

		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
		internal static ImageSet GetImage(string type)
		{
			// One image set per type name, built on first use and shared by all addin instances.
			return _cachedImages.GetOrAdd(
				type,
				key =>
				{
					var result = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
					// A missing or empty resource set falls back to the generic addin image.
					if (result?.Images?.Any() != true)
					{
						// fallback to default image
						result = ImageSet.FromResourcesOfCallingAssembly("TekmetricAddin");
					}
					return result;
				});
		}

		/// <summary>
		///     Gets the description of the addin
		/// </summary>
		public override string Description => AddinDescription;

		/// <summary>
		///     Gets the user settings for this addin.
		/// </summary>
		internal TekmetricSettings Settings { get; private set; }

		/// <summary>
		///     Gets the Tekmetric API client used by the addin.
		/// </summary>
		internal Api.TekmetricClient Client { get; private set; }

		/// <summary>
		///     Gets the customer record type.
		/// </summary>
		internal TekmetricCustomerRecordType CustomerRecordType { get; private set; }

		/// <summary>
		///     Initializes a new instance of the <see cref="TekmetricAddin" /> class.
		/// </summary>
		public TekmetricAddin(string id) : base(id)
		{
		}

		/// <summary>
		///     Creates an addin configuration instance.
		/// </summary>
		/// <returns>A <see cref="TekmetricConfig" /> instance.</returns>
		public override ICrmConfiguration CreateConfiguration()
		{
			return new TekmetricConfig(this);
		}

		/// <summary>
		///     Initializes anything the addin needs to do its thing
		/// </summary>
		/// <param name="storage">An optional storage instance to read/write user config data from</param>
		public override async Task Load(IKeyValueStorage storage)
		{
			// Settings must be loaded and upgraded before the client is built, since the client
			// takes its base URL, token and shop id from them.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			Client = CreateApiClient(Settings);
			CustomerRecordType = new TekmetricCustomerRecordType(this);
			RecordTypes = new[] { CustomerRecordType };

			// Fetching the configured shop here makes Load fail early when the token or shop id is
			// not valid.
			await Client.GetMyShopAsync().ConfigureAwait(false);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			Settings = storage == null ? new TekmetricSettings() : await TekmetricSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			const int expectedVersion = 1;

			// Older settings are only stamped with the new version and saved; no values are
			// changed.
			if (expectedVersion > Settings.Version)
			{
				Logger.Info($"Settings need to be upgraded, this may take a few seconds...");

				Settings.Version = expectedVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		internal TekmetricClient CreateApiClient(TekmetricSettings settings)
		{
			// The token is fixed into the default headers, so a client built before a token change
			// keeps the old token until Load builds a new one.
			var httpClient = HttpClientFactory.Default
				.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			httpClient.BaseAddress = new Uri(settings.ApiBaseUrl);
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", settings.AccessToken);
			httpClient.DefaultRequestHeaders.Accept.Clear();
			httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			return new TekmetricClient(httpClient, settings.ShopId);
		}

		/// <summary>
		///     Deinitializes stuff before the crm addin is discarded
		/// </summary>
		public override Task Unload()
		{
			return Task.CompletedTask;
		}

		#region ISearchFeature Members

		/// <summary>
		///     Retrieves a search result from the CRM system using the search parameters
		/// </summary>
		/// <param name="searchParameters">A collection of ordered criteria for the search query</param>
		/// <returns>A (possibly empty) array of <see cref="AddressBookRecord" /> instances.</returns>
		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			// A null query yields an empty result rather than an error.
			if (searchParameters == null)
			{
				return Array.Empty<AddressBookRecord>();
			}

			var records = await CustomerRecordType.SearchAsync(searchParameters).ConfigureAwait(false);
			return records.ToArray();
		}

		#endregion

		#region IActionFeature Members

		/// <summary>
		///     Gets a list of actions that are applicable to the given record
		/// </summary>
		/// <param name="record">The record for which to get applicable actions</param>
		/// <returns>
		///     A list of actions that are applicable to the given record
		/// </returns>
		public AddinAction[] GetActions(AddinRecord record)
		{
			var results = new List<AddinAction>();
			switch (record)
			{
				case AddressBookRecord ab:
					// Only customer-type address book records get actions; other types produce an
					// empty list.
					switch (ab.Type)
					{
						case TekmetricCustomerRecordType _:
							results.AddRange(new[]
							{
								new AddinAction(
										   record,
										   nameof(ShowRecord),
										   AddinActionKind.Default,
										   GetPopUrl(record))
									   {
										   // The show action carries the browser URL built for the
										   // record, which is null when the record has no id.
										   DisplayText = $"Show {ab.Type.Name}",
										   ImageSet = GetImage(ab.Type.Name)
									   },
								new AddinAction(
										   record,
										   nameof(CreatePhoneActivity),
										   AddinActionKind.CallAction)
									   {
										   DisplayText = "Create phone activity",
										   ImageSet = GetImage("Call")
									   },
								new AddinAction(
										   record,
										   AddinAction.CommonActions.CreatePhoneActivityAndShow,
										   AddinActionKind.CallAction)
									   {
										   DisplayText = "Create and show phone activity",
										   ImageSet = GetImage("Call")
									   }
							});
							break;
					}
					break;

				case AppointmentRecord _:
					results.Add(
						new AddinAction(
							    record,
							    nameof(ShowRecord),
							    AddinActionKind.Default,
							    GetPopUrl(record))
						    {
							    DisplayText = "Show Appointment",
							    ImageSet = GetImage("Appointment")
						    });
					break;
			}

			return results.ToArray();
		}

		/// <summary>
		///     Executes the given CRM system action on the given record
		/// </summary>
		/// <param name="addinAction">The <see cref="AddinAction" /> to execute</param>
		public Task DoAction(AddinAction addinAction)
		{
			// Only the show action runs here; the phone activity actions go through
			// DoActivityAction, and anything else throws.
			switch (addinAction?.Action)
			{
				case nameof(ShowRecord):
					return ShowRecord(addinAction.Record);
			}
			throw new NotImplementedException();
		}


		private Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));

			var url = GetPopUrl(addinRecord);
			// Record types without a known page, or records without an id, cannot be shown.
			if (url == null) throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		private string GetPopUrl(AddinRecord addinRecord)
		{
			// A null record or an empty id gives no URL.
			if (string.IsNullOrEmpty(addinRecord?.Id)) return null;

			switch (addinRecord)
			{
				case AddressBookRecord _ when addinRecord is AddressBookRecord rec:
					switch (rec.Type)
					{
						case TekmetricCustomerRecordType _:
							// Sandbox and live shops differ only in the host name, e.g. shop 5 and
							// customer 42 give .../admin/shop/5/customers/42.
							return $"https://{(Settings.Sandbox ? "sandbox" : "shop")}.tekmetric.com/admin/shop/{Settings.ShopId}/customers/{addinRecord.Id}";
					}
					break;
				case AppointmentRecord _:
					return $"https://{(Settings.Sandbox ? "sandbox" : "shop")}.tekmetric.com/admin/shop/{Settings.ShopId}/appointments/{addinRecord.Id}";
			}
			return null;
		}

		#endregion

		#region IActivityActionFeature Members

		/// <summary>
		///     Performs the given activity action
		/// </summary>
		/// <param name="addinAction">The action to perform</param>
		/// <param name="call">A <see cref="ActivityObject" /> that specifies the activity to create</param>
		/// <returns>An <see cref="AddinRecord" /> pointing to the created activity.</returns>
		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Only a call activity on a customer record is supported; anything else throws before
			// the action name is checked.
			if (
				!(call is CallActivityObject callActivity)
				|| !(addinAction?.Record is AddressBookRecord record)
				|| !(record.Type is TekmetricCustomerRecordType))
			{
				throw new NotSupportedException();
			}

			switch (addinAction?.Action)
			{
				case nameof(CreatePhoneActivity):
					return CreatePhoneActivity(record, callActivity);
				case AddinAction.CommonActions.CreatePhoneActivityAndShow:
					return CreatePhoneActivity(record, callActivity, showAfterCreate: true);
			}
			throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
		{
			// Customer record ids are the numeric ids from the service, so a non-numeric id throws
			// here.
			var customerId = long.Parse(record.Id);
			var id = await Client.CreateAppointmentAsync(customerId, call.Start, call.Start + call.Duration, call.Subject, call.Description).ConfigureAwait(false);
			// The service must answer with an integer id; any other token type counts as a failed
			// creation.
			if (id.Type == JTokenType.Integer)
			{
				var newRecord = new AppointmentRecord(this, ((long) id).ToString(CultureInfo.InvariantCulture));
				if (showAfterCreate)
				{
					await ShowRecord(newRecord).ConfigureAwait(false);
				}

				return newRecord;
			}

			throw new TekmetricException("Failed to create appointment.");
		}

		#endregion

		#region IModifyFeature Members

		/// <summary>
		///     Creates an empty instance of a record of the given type
		/// </summary>
		/// <param name="typeId">The type of record to create</param>
		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			// The type id is ignored because customers are the only creatable record type.
			return CustomerRecordType.GetAddressBookRecordFromJson(new JObject());
		}

		/// <summary>
		///     Saves the contact to the CRM system
		/// </summary>
		/// <param name="addressBookRecord">The contact to save</param>
		/// <returns>An updated <see cref="AddressBookRecord" />.</returns>
		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));
			var id = addressBookRecord.Id;

			// Only new records can be saved; editing an existing customer is not supported.
			if (!string.IsNullOrEmpty(id)) throw new NotSupportedException();

			CustomerRecordType.EnsureRequiredFieldsAreSet(addressBookRecord);

			var data = CustomerRecordType.GetJsonFromAddressBookRecord(addressBookRecord);
			// The service's reply replaces the input, so the returned record carries the id the
			// service assigned.
			data = await Client.CreateCustomerAsync(data).ConfigureAwait(false);
			addressBookRecord = CustomerRecordType.GetAddressBookRecordFromJson(data);
			return addressBookRecord;
		}

		#endregion

		#region IDeleteFeature Members

		/// <summary>
		///     Delete a contact to the CRM system
		/// </summary>
		/// <param name="addressBookRecord">The contact to delete</param>
		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region ICursorFeature Members

		/// <summary>
		///     Gets a value indicating whether the cursor can replace the contacts in the cache 100% of the time, without unexpected inconsistencies.
		/// </summary>
		/// <value>
		///     <b>true</b> if the cursor can always fully replace the data in the cache; otherwise, <b>false</b>.
		/// </value>
		public bool SupportsDelta => true;

		/// <summary>
		///     Gets a <see cref="ICursor" /> that points at the data to be synchronized
		/// </summary>
		/// <param name="p">The parameters to use when initializing the cursor.</param>
		/// <returns>A new <see cref="ICursor" /> instance.</returns>
		public ICursor GetCursor(CursorParameters p)
		{
			if (p == null) throw new ArgumentNullException(nameof(p));

			return new TekmetricCursor(this, p);
		}

		#endregion
	}
}
