/*
 * Connects the CRM host to the Street API. Load reads settings from key-value storage, upgrades
 * them, builds a record-type object for each enabled name and then creates an authenticated HTTP
 * client. Search, pop URLs, note creation and enquiry saving all read that state, so Load must
 * finish before they are used. Search runs each searchable record type at once and pages the
 * merged result. Actions are built from a record's type and later dispatched by comparing
 * action-name strings. StreetConfig loads the same settings into UI controls and writes the
 * control values back to storage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CrmAddin.Street.Api;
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

namespace CrmAddin.Street
{
	/// <summary>
	/// The central class of this CRM add-in.
	/// </summary>
	[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class StreetAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
	{
		private const string AddinDescription = "Street";
		/// <summary>
		/// Static, so the cache is shared by every add-in instance; keys are the type strings
		/// passed to GetImage.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		/// <summary>
		/// Gets the names of all supported record types.
		/// </summary>
		internal static string[] SupportedRecordTypeNames { get; } = new[]
		{
			BranchRecordType.PluralName,
			CompanyRecordType.PluralName,
			EnquiryRecordType.PluralName,
			LandlordRecordType.PluralName,
			LettingsApplicantRecordType.PluralName,
			PersonRecordType.PluralName,
			SalesApplicantRecordType.PluralName,
			TenantRecordType.PluralName,
			UserRecordType.PluralName
		};

		/// <summary>
		/// Gets an image set from cache or create a new instance, if the key is not found in cache.
		/// </summary>
		/// <param name="type">Depends on this value either a certain image set will be returned or the default is returned as fallback.</param>
		/// <returns>An image set.</returns>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
		{
			// The resource name is the description plus the key, so GetImage("Call") looks for
			// "StreetCall"; ConcurrentDictionary may run this factory more than once under
			// contention, but only one result is stored.
			var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);

			// The "!= true" test treats a null set, null Images and an empty collection alike as
			// missing, and falls back to the add-in's own image set.
			if (imageSet?.Images?.Any() != true)
			{
				imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(StreetAddin));
			}

			return imageSet;
		});

		/// <inheritdoc />
		public override string Description => AddinDescription;

		/// <summary>
		/// Assigned by CreateClient at the end of Load, so it is null until Load completes.
		/// </summary>
		internal StreetClient Client { get; private set; }
		internal StreetSettings Settings { get; private set; }

		/// <inheritdoc />
		public StreetAddin(string id)
			: base(id)
		{
		}

		/// <inheritdoc />
		public override ICrmConfiguration CreateConfiguration() => new StreetConfig(this);

		/// <inheritdoc />
		public override async Task Load(IKeyValueStorage storage)
		{
			// Order matters: Settings must exist before the upgrade, the record-type list and the
			// client, which all read it.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
            // Names match without regard to case; a stored name that matches none of the nine
            // types maps to null and is dropped by the Where below.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select<string, CrmRecordType>(etn =>
                {
                    if (etn.Equals(BranchRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new BranchRecordType(this);
                    }
                    if (etn.Equals(CompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new CompanyRecordType(this);
                    }
                    if (etn.Equals(EnquiryRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new EnquiryRecordType(this);
                    }
                    if (etn.Equals(LandlordRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new LandlordRecordType(this);
                    }
                    if (etn.Equals(LettingsApplicantRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new LettingsApplicantRecordType(this);
                    }
                    if (etn.Equals(PersonRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new PersonRecordType(this);
                    }
                    if (etn.Equals(SalesApplicantRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new SalesApplicantRecordType(this);
                    }
                    if (etn.Equals(TenantRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new TenantRecordType(this);
                    }
                    if (etn.Equals(UserRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new UserRecordType(this);
                    }
                    return null;
                })
                .Where(rt => rt != null);
			CreateClient();
		}

		private void CreateClient()
		{
			// The logging handler wraps the inner handler, so requests sent through Client pass
			// through logging.
			var client = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			// The bearer token and base address come from settings, which lets Client use relative
			// paths such as "notes"; new Uri throws if ApiBaseUrl is null or not an absolute URI.
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);
			client.BaseAddress = new Uri(Settings.ApiBaseUrl);
			Client = new StreetClient(client);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Without storage the add-in runs on default settings, which are not persisted.
			if (storage == null)
			{
				Settings = new StreetSettings();
			}
			else
			{
				Settings = await StreetSettings.LoadAsync(storage).ConfigureAwait(false);
			}
		}

		private async Task UpgradeSettingsAsync()
		{
			// Upgrade to settings version 1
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

		/// <inheritdoc />
		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			// A null query returns an empty array instead of throwing.
			if (searchParameters == null)
			{
				return Array.Empty<AddressBookRecord>();
			}

			// All record-type searches start together and are awaited as one batch.
			var searchTasks = RecordTypes.Cast<StreetRecordType>().Where(rt => rt.SupportsSearching).Select(rt => rt.SearchAsync(searchParameters));
			var searchResults = await Task.WhenAll(searchTasks).ConfigureAwait(false);
			// Paging happens after merging: if two types return 30 records each, Offset 20 and
			// Count 10 give items 21 to 30 of the combined 60 in Id order.
			return searchResults.SelectMany(rec => rec).OrderBy(abr => abr.Id).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
		}

		/// <inheritdoc />
		public AddinAction[] GetActions(AddinRecord record)
		{
			// A null record yields an empty array, a non-address-book record yields null, and a
			// record whose type is not a CrmRecordType yields an empty array.
			var result = new List<AddinAction>();

			if (record != null)
			{
				var abr = record as AddressBookRecord;

				if (abr != null)
				{
					if (!(abr.Type is CrmRecordType recordType))
					{
						return result.ToArray();
					}
					if (recordType.SupportsShowRecord)
					{
						// The action name is the string "ShowRecord"; DoAction compares against
						// the same nameof values, so the two stay matched if the method is
						// renamed.
						result.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record, false))
						{
							DisplayText = $"Show {recordType.Name}",
							ImageSet = GetImage(recordType.Name)
						});
					}
					if (recordType.SupportsShowRecordInEditMode)
					{
						// The URL passed here can be null when GetPopUrl finds no page for the
						// record.
						result.Add(new AddinAction(record, nameof(AddinAction.CommonActions.ShowRecordInEditMode), AddinActionKind.Default, GetPopUrl(record, true))
						{
							DisplayText = $"Show {recordType.Name} in edit mode",
							ImageSet = GetImage(recordType.Name)
						});
					}
					if (recordType.SupportsCreatePhoneActivity)
					{
						// No URL is attached; this action is carried out through DoActivityAction
						// with the call object.
						result.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
						{
							DisplayText = "Create phone activity",
							ImageSet = GetImage("Call")
						});
					}
				}
				else
				{
					return null; // no further actions
				}
			}

			return result.ToArray();
		}

		#region IActionFeature

		/// <inheritdoc />
		public Task DoAction(AddinAction addinAction)
		{
			// The comparison is ordinal, and a null action or an unknown name falls through to
			// NotImplementedException.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record);
			}

			if (nameof(AddinAction.CommonActions.ShowRecordInEditMode).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record, showInEditMode: true);
			}

			throw new NotImplementedException();
		}

		private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
		{
			if (addinRecord == null)
			{
				throw new ArgumentNullException(nameof(addinRecord));
			}

			// Resolved again at execution time instead of reusing the URL stored on the action.
			var popUrl = GetPopUrl(addinRecord, showInEditMode);

			// Null means the record had no Id or its type has no page mapping.
			if (popUrl == null)
			{
				throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
			}

			Platform.Current.OpenUrlInBrowser(popUrl);

			return Task.CompletedTask;
		}

		private string GetPopUrl(AddinRecord addinRecord, bool editMode)
		{
			if (string.IsNullOrEmpty(addinRecord.Id))
			{
				return null;
			}

			// Ids take the form "prefix/id", and the second segment is the API id, so "people/123"
			// gives "123"; an Id with no '/' throws IndexOutOfRangeException.
			var recordId = addinRecord.Id.Split('/')[1];

			string url = null;

			// Landlord, person and tenant records all open the same people page; for example, a
			// company with id 42 in edit mode gives AppBaseUrl + "agent/companies/42/edit".
			if (addinRecord is AddressBookRecord record)
			{
				if (record.Type is BranchRecordType)
				{
					url = Settings.AppBaseUrl + "agent/settings/branch-settings/" + recordId;
				}
				else if (record.Type is CompanyRecordType)
				{
					url = Settings.AppBaseUrl + "agent/companies/" + recordId;
				}
				else if (record.Type is EnquiryRecordType)
				{
					url = Settings.AppBaseUrl + "agent/enquiry-centre/" + recordId;
				}
				else if (record.Type is LandlordRecordType)
				{
					url = Settings.AppBaseUrl + "agent/people/" + recordId;
				}
				else if (record.Type is PersonRecordType)
				{
					url = Settings.AppBaseUrl + "agent/people/" + recordId;
				}
				else if (record.Type is TenantRecordType)
				{
					url = Settings.AppBaseUrl + "agent/people/" + recordId;
				}
				else if (record.Type is LettingsApplicantRecordType)
				{
					url = Settings.AppBaseUrl + "agent/applicants/lettings/" + recordId;
				}
				else if (record.Type is SalesApplicantRecordType)
				{
					url = Settings.AppBaseUrl + "agent/applicants/sales/" + recordId;
				}
				else if (record.Type is UserRecordType)
				{
					url = Settings.AppBaseUrl + "agent/settings/users/" + recordId;
				}
			}

			if (!string.IsNullOrEmpty(url))
			{
				if (editMode)
				{
					url += "/edit";
				}

				return url;
			}

			return null;
		}

		#endregion

		#region IActivityActionFeature

		/// <inheritdoc />
		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Both checks must pass: the activity must be a phone call and the action's record an
			// address-book record.
			if (!(call is CallActivityObject phoneCall) || !(addinAction?.Record is AddressBookRecord record))
			{
				throw new NotSupportedException();
			}

			if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return CreatePhoneActivity(record, phoneCall);
			}

			throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
		{
			// The type id becomes the relationship key and type in the note payload; "People",
			// "LettingsApplicant" and "SalesApplicant" are renamed, and any other id is used as it
			// stands.
			var recordId = record.Id.Split('/')[1];
			var recordType = record.Type.Id;
			if (recordType == "People")
			{
				recordType = "person";
			}
			if (recordType == "LettingsApplicant")
			{
				recordType = "lettingsApplicant";
			}
			if (recordType == "SalesApplicant")
			{
				recordType = "salesApplicant";
			}

			// For a lettings applicant with Id "x/77" the relationship entry is
			// "lettingsApplicant" pointing to type "lettingsApplicant" and id "77"; the note text
			// is the call description sent as plain text.
			var note = new
			{
				data = new
				{
					type = "note",
					description = new { value = call.Description, html = false },
					relationships = new Dictionary<string, object>
					{
						[recordType] = new { data = new { type = recordType, id = recordId } }
					}
				}
			};
			// The new note's id is read from data.id in the response and wrapped in a
			// NoteRecordType.
			var result = await Client.CreateEntity("notes", JObject.FromObject(note));
			return new NoteRecordType(this, (string) result["data"]["id"]);
		}

		#endregion

		#region IModifyFeature

		/// <inheritdoc />
		public AddressBookRecord CreateEmptyRecord(string typeId) => (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());

		/// <inheritdoc />
		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
			{
				throw new ArgumentNullException(nameof(addressBookRecord));
			}

			// Only creation is handled: a record that already has an Id is rejected.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
			{
				throw new NotSupportedException(); // update is not supported
			}

			// Enquiries are the only type that can be created; every other type throws.
			if (!(addressBookRecord.Type is CrmRecordType recordType) || !(recordType is EnquiryRecordType))
			{
				throw new NotImplementedException();
			}

			// Required fields are checked before any request is sent.
			recordType.EnsureRequiredFieldsAreSet(addressBookRecord);

			var appName = UcEnvironment.AppName;

			// enquirySource is the host app name cut to its first 15 characters, so a 20-character
			// name keeps 15 and a null name stays null.
			var enquiry = new
			{
				data = new
				{
					type = "enquiry",
					firstName = addressBookRecord.FirstName,
					lastName = addressBookRecord.LastName,
					email = addressBookRecord.Email,
					telephone = addressBookRecord?.GetValue<string>(AddressBookFieldDescriptor.Phone),
					notes = addressBookRecord.Notes,
					enquirySource = appName != null && appName.Length > 15 ? appName.Substring(0, 15) : appName,
					isFirstTime = false,
					isInvestor = false,
					isBuyerToBeSeller = false,
					isDuplicate = false
				}
			};

			var result = await Client.CreateEntity("enquiries", JObject.FromObject(enquiry));
			// The record is rebuilt from the server response, so the caller receives the Id and
			// fields that the API assigned.
			addressBookRecord = recordType.GetAddressBookRecordFromJson(result["data"] as JObject);

			return addressBookRecord;
		}

		/// <inheritdoc />
		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region ICursorFeature

		/// <inheritdoc />
		public bool SupportsDelta => true;

		/// <inheritdoc />
		public ICursor GetCursor(CursorParameters p)
		{
			if (p == null)
			{
				throw new ArgumentNullException(nameof(p));
			}

			// Each call creates a new cursor bound to this add-in and the given parameters.
			return new StreetCursor(this, p);
		}

		#endregion
	}

	/// <summary>
	/// Business logic and controls about the CRM add-in user settings.
	/// </summary>
	public class StreetConfig : CrmConfiguration
	{
		/// <summary>
		/// Controls returns a copy of this list in insertion order.
		/// </summary>
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _AccessToken;
		private OptionButton _DemoInstance;
		private OptionList _enabledEntityNames;
		/// <summary>
		/// Null until LoadConfig runs; SaveConfig writes into this object, so LoadConfig must come
		/// first.
		/// </summary>
		private StreetSettings _currentSettings;

		/// <inheritdoc />
		public override BaseControl[] Controls => _controls.ToArray();

		/// <summary>
		/// Initializes a new instance of the <see cref="StreetConfig"/> class.
		/// </summary>
		public StreetConfig(StreetAddin addin)
			: base(addin)
		{
			CreateControls();
		}

		/// <inheritdoc />
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// Only the three edited values are overwritten; other settings such as the URLs and
			// Version carry over from the loaded object.
			_currentSettings.AccessToken = _AccessToken.Value;
			_currentSettings.DemoInstance = _DemoInstance.Selected;
			// Selected values are cast to string, and any value that is not a string becomes null.
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select<object, string>(v => v as string).ToArray();
			return _currentSettings.SaveTo(storage);
		}

		/// <inheritdoc />
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				_currentSettings = new StreetSettings();
			}
			else
			{
				_currentSettings = await StreetSettings.LoadAsync(storage).ConfigureAwait(false);
			}

			_AccessToken.Value = _currentSettings.AccessToken;
			_DemoInstance.Selected = _currentSettings.DemoInstance;
			// A null list means every supported record type is shown as selected.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? StreetAddin.SupportedRecordTypeNames;
		}

		private void CreateControls()
		{
			_DemoInstance = new OptionButton
			{
				Label = "Demo instance",
				Type = OptionButton.OptionButtonType.CheckBox
			};

			// At construction _currentSettings is still null, so these initial values are defaults
			// that LoadConfig later replaces.
			_AccessToken = new TextBox
			{
				Label = "Access token",
				Value = Convert.ToString(_currentSettings?.AccessToken, CultureInfo.InvariantCulture),
				IsPassword = true
			};

			_enabledEntityNames = new OptionList(StreetAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid,
				SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? StreetAddin.SupportedRecordTypeNames
			};

			// Clearing first lets CreateControls run again without adding duplicate controls.
			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{
				_AccessToken,
				_DemoInstance,
				_enabledEntityNames,
			});
		}
	}
}
