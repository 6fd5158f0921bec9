/*
 * Connects the host's CRM framework to the Cliniko API. Load reads and upgrades the settings,
 * builds the enabled record types, creates an HTTP client that sends Basic authentication, and
 * fetches the account subdomain. That subdomain and the shard from the settings later form the
 * browser URLs for records and communications. GetActions names each action with a string that
 * DoAction or DoActivityAction must match exactly, so both sides have to stay in sync. Records are
 * listed through a cursor, new ones are created through Save, and phone activities are posted as
 * communications for patients only.
 */
using CrmAddin.Cliniko.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Cliniko
{
	[CrmAddinDescription(Author = "Example Developer", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class ClinikoAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature
	{
		private const string AddinDescription = "Cliniko";

		public override string Description => AddinDescription;

		public ClinikoAddin(string id) : base(id)
		{
		}

		public override ICrmConfiguration CreateConfiguration()
		{
			return new ClinikoConfig(this);
		}


		/// <summary>
		/// Caches one image set per type name for the life of the process. A name without its own
		/// resources falls back to the generic add-in images, and that fallback is cached as well.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		internal static ImageSet GetImage(string type)
		{
			return _cachedImages.GetOrAdd(type, key =>
			{
				var result = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
				if (result?.Images?.Any() != true)
					result = ImageSet.FromResourcesOfCallingAssembly("ClinikoAddin");
				return result;
			});
		}

		internal ClinikoRestClient Client;

		/// <summary>
		/// The full set of type names: it supplies the choices on the configuration page and is
		/// used whenever no names were stored.
		/// </summary>
		internal static string[] SupportedRecordTypeNames { get; } = { ContactRecordType.PluralName, PatientRecordType.PluralName, UserRecordType.PluralName };

		// Persisted stuff
		internal ClinikoSettings Settings { get; private set; }


		/// <summary>
		/// Order matters: settings must be loaded before the client is built, because the client
		/// uses BaseApiUrl and the auth callback reads ApiKey, and the subdomain request needs the
		/// client.
		/// </summary>
		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			// Stored names are matched case-insensitively; names that match none of the three
			// types are dropped.
			RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
			{
				if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return new ContactRecordType(this);
				if (etn.Equals(PatientRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return new PatientRecordType(this);
				if (etn.Equals(UserRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return new UserRecordType(this);
				return null;
			}).Where(rt => rt != null);
			var httpClient =
				HttpClientFactory.Default
					.CreateHttpClient(hch => new AuthorizingHandler(hch, RetryRequired, GetBasicAuthString, scheme: "Basic"));
			Client = new ClinikoRestClient(httpClient, Settings.BaseApiUrl);
			// One entry of the public settings is fetched only to read the account's subdomain,
			// which GetPopUrl needs; a failed request makes Load fail.
			var settings = await Client.ListAsync("settings/public", 1, 1).ConfigureAwait(false);
			Settings.Subdomain = (string)settings["account"]["subdomain"];
		}

		/// <summary>
		/// The Basic credential is the API key as user name with an empty password, that is, the
		/// Base64 of "key:" encoded in ISO-8859-1.
		/// </summary>
		public Task<string> GetBasicAuthString(CancellationToken cancel)
	=> Task.FromResult(Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(Settings.ApiKey + ":")));

		/// <summary>
		/// Answers false for every response passed in.
		/// </summary>
		public Task<bool> RetryRequired(HttpResponseMessage response, CancellationToken cancellationToken)
		=> Task.FromResult(false);

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			if (storage == null)
				Settings = new ClinikoSettings();
			else
				Settings = await ClinikoSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Only the version number is raised and saved; no setting values are transformed. Save
		/// writes to the storage the settings were loaded from.
		/// </summary>
		private async Task UpgradeSettingsAsync()
		{
			if (ClinikoSettings.CurrentVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = ClinikoSettings.CurrentVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		public override Task Unload()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Each image field whose value is still a pending Task&lt;RawImage&gt; gets the awaited
		/// image instead, one field at a time; other values are left as they are.
		/// </summary>
		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			foreach (AddressBookField field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
			{
				if (field.Value is Task<RawImage> task)
				{
					var awaited = await task.ConfigureAwait(false);
					field.Value = awaited;
				}
			}
		}

		public AddinAction[] GetActions(AddinRecord record)
		{
			var result = new List<AddinAction>();
			if (record != null)
			{

				if (record is AddressBookRecord abr)
				{

					// Records whose type is not a CrmRecordType get no actions.
					if (!(abr.Type is CrmRecordType crt))
						return result.ToArray();


					// A record may have these actions:
					// - Show
					if (crt.SupportsShowRecord)
						result.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default)
						{
							DisplayText = "Show " + crt.Name,
							ImageSet = GetImage(crt.Name)
						});
					if (crt.SupportsShowRecordInEditMode)
						result.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default)
						{
							DisplayText = "Show " + crt.Name + " in edit mode",
							ImageSet = GetImage(crt.Name)
						});
					// - Call
					if (crt.SupportsCreatePhoneActivity)
						result.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
						{
							DisplayText = "Create phone activity",
							ImageSet = GetImage("Call")
						});
					// - Call and show record
					if (crt.SupportsCreatePhoneActivityAndShow)
						result.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
						{
							DisplayText = "Create and show phone activity",
							ImageSet = GetImage("Call")
						});
					// - Call and edit record
					if (crt.SupportsCreatePhoneActivityAndEdit)
						result.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
						{
							DisplayText = "Create and edit phone activity",
							ImageSet = GetImage("Call")
						});
				}
			}
			return result.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// Only the two show actions are handled here; a null action or any other name throws
			// NotSupportedException. Call actions go through DoActivityAction.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record);
			if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record, true);
			throw new NotSupportedException();
		}

		private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
		{
			if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));
			var url = GetPopUrl(addinRecord, showInEditMode);
			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}


		/// <summary>
		/// Appends the communication id to the record's page URL, so .../patients/7 becomes
		/// .../patients/7/communications/99.
		/// </summary>
		private Task ShowRecordCommunications(AddinRecord addinRecord, string CommsId, bool showInEditMode = false)
		{
			if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));
			var url = GetPopUrl(addinRecord, showInEditMode);

			url = url + "/communications/" + CommsId;
			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Splits at the first slash, so "abc/42" gives ("abc", "42"). For an id without a slash,
		/// IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
		/// </summary>
		private (string tag, string remoteId) DecodeId(string encodedId)
		{
			var ix1 = encodedId.IndexOf('/');
			var tag = encodedId.Substring(0, ix1++);
			var innerId = encodedId.Substring(ix1);
			return (tag, innerId);
		}

		/// <summary>
		/// The tag must equal one of the PluralName constants exactly, because the switch compares
		/// case-sensitively. The host uses the subdomain read in Load and the shard derived from
		/// the API key.
		/// </summary>
		private string GetPopUrl(AddinRecord addinRecord, bool editMode)
		{
			var (tag, innerId) = DecodeId(addinRecord.Id);
			switch (tag)
			{
				case PatientRecordType.PluralName:
					return
						$"https://{Settings.Subdomain}.{Settings.Shard}.cliniko.com/patients/{innerId}";

				case ContactRecordType.PluralName:
					return $"https://{Settings.Subdomain}.{Settings.Shard}.cliniko.com/contacts/{innerId}";

				case UserRecordType.PluralName:
					return $"https://{Settings.Subdomain}.{Settings.Shard}.cliniko.com/settings/users/{innerId}/edit";

				default:
					throw new NotSupportedException("Cannot show " + addinRecord.GetType().Name);
			}
		}

		public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Both the call and the action's record must have the expected types; otherwise
			// NotSupportedException is thrown.
			if (!(call is CallActivityObject finalCall && addinAction?.Record is AddressBookRecord finalRecord))
				throw new NotSupportedException();

			if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
				return await CreatePhoneActivity(finalRecord, finalCall).ConfigureAwait(false);
			if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
				return await CreatePhoneActivity(finalRecord, finalCall, true, false).ConfigureAwait(false);
			if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
				return await CreatePhoneActivity(finalRecord, finalCall, true, true).ConfigureAwait(false);
			throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
		{

			(string messageTag, string messageId) = DecodeId(record.Id);
			// Only patient records can receive an activity; contacts and users reach the exception
			// below.
			if (messageTag == PatientRecordType.PluralName)
			{
				// The anonymous object's property names become the JSON field names sent to the
				// Communication endpoint, so their spelling must stay as it is.
				var body = new
				{
					status = 12,
					incoming = true,
					subject = call.Subject,
					contact_type = 1,
					caller_number = call.Caller.DisplayTel,
					patient_id = messageId,
					recipient_number = call.Called.DisplayTel,
					communication_type = 3
				};

				var jobj = await Client.CreateEntity(Communication.PluralName, JObject.FromObject(body)).ConfigureAwait(false);
				// The new communication's id from the response is what the browser URL points to
				// when showAfterCreate is set.
				string CommsId = (string)jobj["id"];

				if (showAfterCreate)
				{
					await this.ShowRecordCommunications(record, CommsId, false).ConfigureAwait(false);
				}
				// The record is returned as passed in; the created communication is not attached
				// to it.
				return (record);
			}
			else
			{ throw new Exception("Clinko cannot create an activity for contacts or users - only patients"); }
		}




		public AddressBookRecord CreateEmptyRecord(string typeId)
		{

			var rt = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
			// An empty JSON object yields a record whose fields of this type are built with
			// default values, ready for the user to fill in.
			var result  = rt.GetAddressBookRecordFromJson(new Newtonsoft.Json.Linq.JObject()); // Enough to construct default value field structure

			return result;
		}

		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));
			// Only new records are saved; a record that already has an id is rejected as
			// unsupported.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
				throw new NotSupportedException();
			var recType = addressBookRecord.Type as ClinikoRecordType;
			recType.EnsureRequiredFieldsAreSet(addressBookRecord);
			var obj = recType.GetJsonFromAddressBookRecord(addressBookRecord);
			var json = await Client.CreateEntity(recType.EntityApiEndPoint, obj)
																					.ConfigureAwait(false);
			// The returned record is rebuilt from the API's response rather than from the input.
			addressBookRecord = recType.GetAddressBookRecordFromJson(json);
			return addressBookRecord;
		}

		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The cursor emits only Added operations from a full listing.
		/// </summary>
		public bool SupportsDelta => false;

		public ICursor GetCursor(CursorParameters p)
		{
			return new ClinikoCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
		}
	}
}
