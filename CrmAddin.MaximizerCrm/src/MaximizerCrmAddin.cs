/*
 * Links the host's address-book add-in model to a CRM web data service, turning the service's JSON
 * address-book entries into AddressBookRecord objects and back. Load must run first: it reads and
 * upgrades Settings, sets up OAuth when a client id is stored, and builds and initializes _client,
 * which Search, GetActions, Save and the actions all use. Search reads entries, keeps those of
 * enabled types whose phones match, and pages through them by Offset and Count. Save converts a
 * new record to JSON, finds or creates a parent company for contacts, inserts the entry and
 * converts the reply back. Actions open the entry in a browser or add a call note to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MaximizerCrm
{
	/// <summary>
	/// The Maximizer CRM add-in class.
	/// </summary>
	[CrmAddinDescription(Author = "XQW", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class MaximizerCrmAddin : CrmAddinBase, IActionFeature, IModifyFeature, ISearchFeature, IDisposable, IActivityActionFeature
	{
		/// <summary>
		/// A constant is needed because the same text feeds both the class attribute and the
		/// Description property.
		/// </summary>
		private const string AddinDescription = @"Maximizer CRM";

		/// <summary>
		/// Set only by Load when a client id is stored; otherwise it stays null and _client runs
		/// without OAuth. Unload and Dispose release it.
		/// </summary>
		private OAuthClient _auth;
		/// <summary>
		/// Built by Load and cleared by Unload, so calls made before Load or after Unload fail with
		/// a NullReferenceException.
		/// </summary>
		private MaximizerWebDataClient _client;
		/// <summary>
		/// To detect redundant calls
		/// </summary>
		private bool disposedValue;

		/// <summary>
		/// Returns the OAuth base url.
		/// </summary>
		/// <param name="url">The base CRM url.</param>
		/// <param name="maximizerCloud"><c>true</c> if the CRM url is a Maximizer cloud url, <c>false</c> otherwise.</param>
		
		internal static string GetOAuthBaseUrl(string url, bool maximizerCloud)
		{
			// Clearing the query keeps any query string in the stored URL out of the OAuth
			// address.
			var builder = new UriBuilder(url) { Query = "" };
			if (maximizerCloud)
			{
				var path = builder.Path.Trim('/');
				builder.Path = @"/OAuth2/" + path + @"/";
			}
			else
			{
				// Outside the cloud the whole stored path is replaced by a fixed authentication
				// path at the host.
				builder.Path = @"MaximizerWebAuthentication/OAuth2/";
			}
			return builder.Uri.ToString();
		}

		/// <summary>
		/// Required override.
		/// </summary>
		public override string Description => AddinDescription;

		/// <summary>
		/// Set once by the constructor.
		/// </summary>
		internal IWebServerExtensibility WebServer { get; private set; }

		/// <summary>
		/// Null until Load has run InitializeSettingsAsync.
		/// </summary>
		internal MaximizerCrmSettings Settings { get; private set; }

		/// <summary>
		/// Required override.
		/// </summary>
		/// <returns>Returns the new configuration object.</returns>
		public override ICrmConfiguration CreateConfiguration()
		{
			// Hands the configuration object a reference to this add-in.
			return new MaximizerCrmConfig(this);
		}

		/// <summary>
		/// The add-in constructor.
		/// </summary>
		/// <param name="id">The add-in identifier.</param>
		/// <param name="webServer">The WebServer extensibility interface.</param>
		public MaximizerCrmAddin(string id, IWebServerExtensibility webServer) : base(id)
		{
			WebServer = webServer;
		}

		/// <summary>
		/// Null storage gives a default settings object instead of loading one.
		/// </summary>
		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			if (storage == null)
			{
				Settings = new MaximizerCrmSettings();
			}
			else
			{
				Settings = await MaximizerCrmSettings.LoadAsync(storage).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The only upgrade step so far raises a version below 1 to 1 and saves it, so the save
		/// happens at most once per stored settings.
		/// </summary>
		private async Task UpgradeSettingsAsync()
		{
			const int expectedVersion = 1;
			if (Settings.Version < expectedVersion)
			{
				Logger.Info(@"Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = expectedVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Required override.
		/// </summary>
		/// <param name="storage">The add-in storage (persistence) interface.</param>
		/// <returns>This method returns a <see cref="T:System.Threading.Tasks.Task"/> that represents the load operation.</returns>
		public override async Task Load(IKeyValueStorage storage)
		{
			// Settings must exist before the upgrade, the record types and the client are built
			// from them.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			// Select is deferred, so RecordTypes is re-evaluated against Settings.Entities each
			// time it is enumerated; each type uses the singular name as both id and name.
			RecordTypes = Settings.Entities.Select(e => new AddressBookRecordType(this, e.SingularName, e.SingularName));
			if (!string.IsNullOrEmpty(Settings.ClientId))
			{
				var tokenEndpoint = new Uri(GetOAuthBaseUrl(Settings.Url, Settings.MaximizerCloud) + "Token");
				// Stored tokens are parsed with JObject.Parse, so Settings.Tokens must hold JSON
				// object text whenever a client id is set.
				_auth = new OAuthClient(this.GetDescription(), this.GetIcons())
				{
					ClientId = Settings.ClientId,
					ClientSecret = Settings.ClientSecret,
					GrantType = "authorization_code",
					ResponseMethod = OAuthResponseMethod.FormPost,
					TokenEndpoint = tokenEndpoint,
					Tokens = new OAuthResult(null, JObject.Parse(Settings.Tokens), null),
					Scope = "data"
				};
			}
			// The factory wraps each inner HTTP handler in a logging handler; OAuth may be null,
			// leaving the user name, password and database as the credentials.
			_client = new MaximizerWebDataClient(inner => CreateLoggingHttpHandler(inner))
			{
				OAuth = _auth,
				Database = Settings.Database,
				Password = Settings.Password,
				UID = Settings.Username
			};
			// The client has to be initialized against the stored URL before any other method uses
			// it.
			await _client.InitializeAsync(Settings.Url, Settings.MaximizerCloud).ConfigureAwait(false);
		}

		/// <summary>
		/// Required override.
		/// </summary>
		/// <returns>This method returns a <see cref="T:System.Threading.Tasks.Task"/> that represents the unload operation.</returns>
		public override Task Unload()
		{
			// After Unload the add-in needs another Load before searches or saves can work.
			_auth?.Dispose();
			_auth = null;
			_client = null;
			return Task.CompletedTask;
		}

		/// <summary>
		/// Copies type, well-known name and ordinal from a template descriptor under a new id; a
		/// null name keeps the template's name.
		/// </summary>
		private static AddressBookFieldDescriptor NewDescriptor(AddressBookFieldDescriptor from, string newId, string newName)
		{
			return new AddressBookFieldDescriptor(newId, from.FieldType, from.WellKnownName, newName ?? from.Name, from.Ordinal);
		}

		/// <summary>
		/// Builds a record from one service entry, handling both the list form ("Phones"/"Emails"
		/// arrays) and the per-property form named by the client's field lists.
		/// </summary>
		private AddressBookRecord AddressBookRecordFromJObject(JObject record)
		{
			var fields = new List<AddressBookField>();

			// Contact name and Company name.
			var contactName = string.Join(" ", new[] { (string)record["FirstName"], (string)record["MiddleName"], (string)record["LastName"] }.WhereIsNotNullOrEmpty());
			if (string.IsNullOrEmpty(contactName))
			{
				contactName = (string)record["FullName"];
			}

			fields.Add(new AddressBookField(AddressBookFieldDescriptor.ContactName, contactName));
			fields.Add(new AddressBookField(AddressBookFieldDescriptor.CompanyName, (string)record["CompanyName"]));

			var phones = record["Phones"] as JArray;
			if (phones != null)
			{
				// Each distinct non-empty number gets a fresh random id, so the same entry read
				// twice gets different field ids; ["555", "555", ""] yields one field.
				fields.AddRange(from p in phones.Select(s => (string)s).Where(s => !string.IsNullOrEmpty(s)).Distinct() select new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.Phone, Guid.NewGuid().ToString("N"), "Phone"), p));
			}
			else
			{
				// Only phone properties that hold a JSON object with Number and Description are
				// read; missing or scalar values are skipped.
				foreach (var phoneName in _client.PhoneFields)
				{
					var data = record[phoneName];
					if (data?.Type == JTokenType.Object)
					{
						var description = (string)data["Description"];
						if (string.IsNullOrEmpty(description))
						{
							description = phoneName;    // Fall back to the property name.
						}
						fields.Add(new AddressBookField(new AddressBookFieldDescriptor(phoneName, FieldType.Text, FieldWellKnownName.Phone, description, int.MaxValue), (string)data["Number"]));
					}
				}
			}

			// WebSite, Position and Department map onto well-known descriptors with the ids that
			// AddressBookRecordToJObject writes back; any other word field becomes a custom field
			// whose id and name are the property name.
			foreach (var mappedString in _client.WordFields)
			{
				var value = (string)record[mappedString];
				if ("WebSite".Equals(mappedString, StringComparison.OrdinalIgnoreCase))
				{
					fields.Add(new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.Website, "WebSite", null), value));
				}
				else if ("Position".Equals(mappedString, StringComparison.OrdinalIgnoreCase))
				{
					fields.Add(new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.JobTitle, "Position", null), value));
				}
				else if ("Department".Equals(mappedString, StringComparison.OrdinalIgnoreCase))
				{
					fields.Add(new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.Department, "Department", null), value));
				}
				else
				{
					// default(FieldType) is the enum's zero value.
					fields.Add(new AddressBookField(new AddressBookFieldDescriptor(mappedString, default(FieldType), FieldWellKnownName.Custom, mappedString, int.MaxValue), value));
				}
			}

			// Emails.
			var emails = record["Emails"] as JArray;
			if (emails != null)
			{
				fields.AddRange(from e in emails.Select(s => (string)s).Where(s => !string.IsNullOrEmpty(s)).Distinct() select new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.Email, Guid.NewGuid().ToString("N"), null), e));
			}
			else
			{
				// Unlike phones, per-property emails are added even when the value is null.
				fields.AddRange(from ef in _client.EmailFields select new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.Email, ef, null), (string)record[ef]));
			}

			// Addresses.
			if (!string.IsNullOrEmpty(_client.AddressFields.FirstOrDefault()))
			{
				var address = record[_client.AddressFields.FirstOrDefault()];
				if (address?.Type == JTokenType.Object)
				{
					fields.Add(new AddressBookField(AddressBookFieldDescriptor.Country, (string)address["Country"]));
					fields.Add(new AddressBookField(AddressBookFieldDescriptor.State, (string)address["StateProvince"]));
					fields.Add(new AddressBookField(AddressBookFieldDescriptor.PostalCode, (string)address["ZipCode"]));
					fields.Add(new AddressBookField(AddressBookFieldDescriptor.Street, (string)address["AddressLine1"]));
					// The "Street2" id is the one CreateEmptyRecord and AddressBookRecordToJObject
					// use for the second street line.
					fields.Add(new AddressBookField(NewDescriptor(AddressBookFieldDescriptor.Street, "Street2", "Street 2"), (string)address["AddressLine2"]));
					fields.Add(new AddressBookField(AddressBookFieldDescriptor.City, (string)address["City"]));
				}
			}

			// The entry's Key must be a JSON object; its JSON text becomes the record Id, which
			// GetPopUrlAsync, CreatePhoneActivity and AddressBookRecordToJObject parse back.
			var key = (JObject)record["Key"];
			return new AddressBookRecord(FindAddressBookRecordTypeById((string)record["Type"]), key.ToString(), fields.ToArray());
		}

		/// <inheritdoc />
		public async Task<AddressBookRecord[]> Search(SearchParameters search)
		{
			// A null search returns an empty array without calling the service.
			var results = new List<AddressBookRecord>();
			if (search != null)
			{
				//
				// Find Ab entries that match the search criteria.
				// 
				var searchData = await _client.AbEntryReadAsync(search).ConfigureAwait(false);
				// With errorWhenNoMatch false, a missing "AbEntry.Data" path gives null instead of
				// throwing.
				var records = searchData?.SelectToken("AbEntry.Data", false) as JArray;
				var start = 0;
				// ReSharper disable once PossibleNullReferenceException
				foreach (JObject record in records)
				{
					// Entry types are matched to settings case-insensitively; a type with no
					// settings entry counts as disabled.
					var enabled = Settings.Entities.FirstOrDefault(e => e.SingularName.Equals((string)record["Type"], StringComparison.OrdinalIgnoreCase))?.Enabled ?? false;
					// Only enabled entries are included.
					if (enabled)
					{
						var abr = AddressBookRecordFromJObject(record);
						// Phone numbers match the search parameters,
						if (abr.PhoneNumbersMatchSearchParameters(search))
						{
							// Check for the offset and add to the collection if within range.
							if (start < search.Offset)
							{
								start++;
							}
							else
							{
								results.Add(abr);
								// The check follows the add, so a Count of zero or less still
								// returns one record.
								if (results.Count >= search.Count)
								{
									break;
								}
							}
						}
					}
				}
			}
			return results.ToArray();
		}

		/// <inheritdoc />
		public async Task ShowRecord(AddinRecord addinRecord)
		{
			// The null check comes first because GetPopUrlAsync reads the record's Id.
			if (addinRecord == null)
			{
				throw new ArgumentNullException(nameof(addinRecord));
			}
			var uri = await GetPopUrlAsync(addinRecord).ConfigureAwait(false);
			Platform.Current.OpenUrlInBrowser(uri);
		}

		/// <summary>
		/// Parses the record Id back to its key object, asks the client for that key's current
		/// value and puts it in the LIST(...) argument of the redirect page URL.
		/// </summary>
		private async Task<string> GetPopUrlAsync(AddinRecord addinRecord)
		{
			var key = JObject.Parse(addinRecord.Id);
			var value = await _client.GetLatestKeyValueAsync(key).ConfigureAwait(false);
			return $"{_client.AppUrl}Redirector.aspx?mdl=AbEntry&ss=LIST({value})";
		}

		/// <inheritdoc />
		public AddinAction[] GetActions(AddinRecord record)
		{
			var actions = new List<AddinAction>();
			if (record is AddressBookRecord abr)
			{
				// The lookup runs on the thread pool and is waited on, since this method is
				// synchronous; a failure is logged and leaves a null URL, so both actions are
				// still offered.
				var popUrl = Task.Run(async () =>
					{
						try
						{
							return await GetPopUrlAsync(abr).ConfigureAwait(false);
						}
						catch (Exception ex)
						{
							Logger.Warning("Failed to get pop url for record with id " + abr.Id + ": " + ex.Message);
							return null;
						}
					}).ConfigureAwait(false).GetAwaiter().GetResult();
				actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, popUrl) { DisplayText = @"Show " + abr.Type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("MaximizerCrmAddin") });
				// This action is carried out by DoActivityAction, not DoAction.
				actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction) { DisplayText = "Add a call note", ImageSet = ImageSet.FromResourcesOfCallingAssembly("MaximizerCrmNote") });
			}
			return actions.ToArray();
		}

		/// <summary>
		/// Only HTTP 401 reports that a refresh is needed; every other status, including 403,
		/// returns false.
		/// </summary>
		internal static Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken)
		{
			var result = response.StatusCode == HttpStatusCode.Unauthorized;
			return Task.FromResult(result);
		}

		/// <inheritdoc />
		public async Task DoAction(AddinAction addinAction)
		{
			// Only the ShowRecord action is handled here; a null or other action throws
			// NotSupportedException.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))  // -V3125 Null propagation operator is used.
			{
				await ShowRecord(addinAction.Record).ConfigureAwait(false);
				return;
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Adds a note to the entry: the record Id's key gets EntityType 1, the note type code
		/// depends on call direction, and the start time is written in sortable form.
		/// </summary>
		internal async Task<string> CreatePhoneActivity(AddinRecord record, CallActivityObject call)
		{
			var entityKey = JObject.Parse(record.Id);
			// JObject.Add throws if the key already has an EntityType property.
			entityKey.Add("EntityType", 1);
			var note = new
			{
				Key = new { Value = (string)null },
				Type = call.Direction == CallDirection.Incoming ? 14 : 2,
				Data1 = call.Description,
				Data3 = call.Start.ToString("s", CultureInfo.InvariantCulture) + "Z",
				EntityKey = entityKey
			};
			var result = await _client.NoteCreateAsync(JObject.FromObject(note)).ConfigureAwait(false);
			// The returned string is the new note's key as JSON text.
			entityKey = (JObject)result.SelectToken("Note.Data.Key");  // -V3138 Null propagation operator is used.
			return entityKey.ToString();
		}

		/// <inheritdoc />
		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			// Email and phone descriptors take the client's property names as ids, so Save writes
			// them back to those same properties.
			var type = FindAddressBookRecordTypeById(typeId);
			var fields = new List<AddressBookFieldDescriptor>
			{
				AddressBookFieldDescriptor.CompanyName,
				AddressBookFieldDescriptor.City,
				AddressBookFieldDescriptor.Country,
				AddressBookFieldDescriptor.Department,
				AddressBookFieldDescriptor.PostalCode,
				AddressBookFieldDescriptor.State,
				AddressBookFieldDescriptor.Street,
				NewDescriptor(AddressBookFieldDescriptor.Street, "Street2", "Street 2"),
				AddressBookFieldDescriptor.Website
			};
			fields.AddRange(from ef in _client.EmailFields
				select NewDescriptor(AddressBookFieldDescriptor.Email, ef, null));
			fields.AddRange(from pf in _client.PhoneFields
				select NewDescriptor(AddressBookFieldDescriptor.Phone, pf, pf));
			// This check ignores case, so any type other than "COMPANY" also gets job title and
			// contact name.
			if (!"COMPANY".Equals(typeId, StringComparison.OrdinalIgnoreCase))
			{
				// Not a company.
				fields.Add(AddressBookFieldDescriptor.JobTitle);
				fields.Add(AddressBookFieldDescriptor.ContactName);
			}
			// A null Id marks the record as new, which Save requires.
			return new AddressBookRecord(type, null, fields.Select(f => new AddressBookField(f, null)).ToArray());
		}

		/// <summary>
		/// Builds the insert payload from a record, checking that the required name is present for
		/// its type.
		/// </summary>
		private JObject AddressBookRecordToJObject(AddressBookRecord record)
		{
			var jObject = new JObject
			{
				{ "CompanyName", record.CompanyName },
				{ "Type", record.Type.Id },
				{ "WebSite", record.Website },
				{ "Position", record.GetValue<string>(AddressBookFieldDescriptor.JobTitle) },
				{ "Department", record.GetValue<string>(AddressBookFieldDescriptor.Department) }
			};

			// This comparison is case-sensitive, so only the id "Company" skips the contact-name
			// rules.
			if ("Company".Equals(record.Type.Id, StringComparison.Ordinal))
			{
				if (string.IsNullOrEmpty(record.CompanyName))
				{
					throw new ArgumentException(@"Company name is required");
				}
			}
			else
			{
				if (string.IsNullOrEmpty(record.ContactName))
				{
					throw new ArgumentException(@"Contact name is required");
				}
				// Example: "Ann Marie Lee" gives first "Ann", middle "Marie", last "Lee"; "Lee"
				// alone gives empty first and middle names; "A B C D" gives middle "B C".
				var names = record.ContactName.Split(' ');
				var firstName = "";
				var midName = "";
				var lastName = names.Last();
				if (names.Length > 1)
				{
					firstName = names[0];
					midName = string.Join(" ", names.Skip(1).Take(names.Length - 2));
				}
				jObject.Add("FirstName", firstName);
				jObject.Add("MiddleName", midName);
				jObject.Add("LastName", lastName);
			}

			foreach (var field in record.GetFields(FieldWellKnownName.Phone, FieldWellKnownName.Email, FieldWellKnownName.Custom))
			{
				switch (field.Descriptor.WellKnownName)
				{
				case FieldWellKnownName.Phone:
					// Phones are written as objects carrying the number and the descriptor name as
					// description, the shape the reader expects.
					jObject.Add(field.Descriptor.Id, new JObject(new JProperty("Number", (string)field.Value), new JProperty("Description", field.Descriptor.Name)));
					break;
				case FieldWellKnownName.Email:
					jObject.Add(field.Descriptor.Id, (string)field.Value);
					break;
				default:
				{
					// Custom fields never overwrite a key already set above, such as "WebSite" or
					// "Position".
					if (!jObject.ContainsKey(field.Descriptor.Id))
					{
						jObject.Add(field.Descriptor.Id, (string)field.Value);
					}
					break;
				}
				}
			}

			//
			// Addresses.
			//
			var addressField = _client.AddressFields.FirstOrDefault();
			if (addressField != null)
			{
				var address = new JObject
				{
					{ @"City", record.City },
					{ @"Country", record.Country },
					{ @"ZipCode", record.PostalCode },
					{ @"StateProvince", record.State },
					{ @"AddressLine1", record.Street },
					{ @"AddressLine2", record.Fields.FirstOrDefault(f => "Street2".Equals(f.Descriptor.Id, StringComparison.Ordinal))?.Value as string }
				};
				jObject.Add(addressField, address);
			}

			// Only existing records carry a Key.
			if (!string.IsNullOrEmpty(record.Id))
			{
				jObject.Add(@"Key", JObject.Parse(record.Id));
			}

			return jObject;
		}

		/// <inheritdoc />
		public async Task<AddressBookRecord> Save(AddressBookRecord record)
		{
			if (record == null)
			{
				throw new ArgumentNullException(nameof(record));
			}

			// Only inserts are supported, so a record that already has an Id is rejected.
			if (!string.IsNullOrEmpty(record.Id))
			{
				throw new NotSupportedException("Updating records is not supported");
			}

			// Throws ArgumentException when the required company or contact name is missing.
			var entityData = AddressBookRecordToJObject(record);
			// Inspect parentKey for contacts.
			if ("Contact".Equals(record.Type.Id, StringComparison.Ordinal))
			{
				// Contacts need a ParentKey, so this searches for companies whose name is LIKE the
				// record's company name and asks only for their keys.
				var searchCompany = new
				{
					AbEntry = new
					{
						Scope = new
						{
							Fields = new
							{
								Key = 1
							}
						},
						Criteria = new
						{
							SearchQuery = new JObject
							{
								{ "$LIKE", new JObject { { "CompanyName", record.CompanyName } } }
							}
						}
					}
				};
				var company = await _client.PerformRequestAsync("AbEntryRead", JObject.FromObject(searchCompany), true).ConfigureAwait(false);
				JToken parentKey;
				JArray abEntries = company.SelectToken("AbEntry.Data") as JArray;
				// With no match a company holding just type and name is created; otherwise the
				// first match's key is used, even if several match.
				if (abEntries == null || abEntries.Count == 0)
				{
					// Create company.
					var createCompany = new JObject
					{
						{ @"Key", null },
						{ @"Type", @"Company" },
						{ @"CompanyName", record.CompanyName }
					};
					var result = await _client.InsertAsync("AbEntry", createCompany).ConfigureAwait(false);
					parentKey = result.SelectToken("AbEntry.Data.Key");
				}
				else
				{
					// Already exists.
					parentKey = abEntries[0]["Key"];
				}
				entityData.Add("ParentKey", parentKey);
			}
			var response = await _client.InsertAsync("AbEntry", entityData).ConfigureAwait(false);
			// The inserted entry is converted back, so the returned record carries the server's
			// key as its Id.
			return AddressBookRecordFromJObject((JObject)response.SelectToken("AbEntry.Data"));
		}

		/// <inheritdoc />
		public Task Delete(AddressBookRecord addressBookRecord)
		{
			// Always throws; records can be added but not deleted here.
			throw new NotSupportedException("Deleting records is not supported");
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing"><c>true</c> if are we disposing, <c>false</c> otherwise.</param>
		private void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					_auth?.Dispose();
				}
				disposedValue = true;
			}
		}
		/// <inheritdoc />
		public void Dispose()
		{
			// Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <inheritdoc />
		public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
		{
			// Only CreatePhoneActivity with a call activity is handled, returning null after the
			// note is created; anything else throws NotSupportedException.
			if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))  // -V3125 Null propagation operator is used.
			{
				// ReSharper disable once UsePatternMatching
				var call = activity as CallActivityObject;
				if (call != null)
				{
					await CreatePhoneActivity(addinAction.Record, call).ConfigureAwait(false);
					return null;
				}
			}
			throw new NotSupportedException();
		}
	}
}
