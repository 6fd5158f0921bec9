/*
 * Connects the customer API to the host's add-in framework. Load reads the settings, raises their
 * version if needed, and builds an OAuth client that writes changed tokens back to the settings.
 * It then builds the API client, initializes it with the saved subscription, and registers
 * Customers as the only record type. Search delegates to Customers. Save creates new customers
 * only, after validating the record and converting it to JSON. Delete is unsupported. Images are
 * cached per type name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Elead.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Elead
{
   /// <summary>
   /// These attributes tell the host that adding contacts and showing records are offered, but
   /// editing contacts, creating activities and showing activities are not.
   /// </summary>
   [CrmAddinDescription(Author="GALRIVEX", Description = AddinDescription)]
   [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
   [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowRecord = true, CanShowActivity = false)]
   public sealed class EleadAddin : CrmAddinBase, IActionFeature, IModifyFeature, ISearchFeature
   {
      private const string AddinDescription = "Elead CRM";
      /// <summary>
      /// Shared by all instances and keyed by the type string passed to GetImage, so each set is
      /// loaded once.
      /// </summary>
      private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

      /// <summary>
      /// Also called by EleadConfig with settings that have not been saved yet. Tokens come from
      /// the client-credentials grant against the token endpoint, and a 401 response is what
      /// signals that new authorization is needed. Saved OAuthTokens JSON seeds Tokens so stored
      /// tokens can be reused.
      /// </summary>
      internal static OAuthClient CreateOAuthClient(EleadSettings settings)
      {
         var oauth = new OAuthClient(AddinDescription, image: GetImage("Addin"), needsNewAuthorization: (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
         {
            ClientId = settings.ClientId,
            ClientSecret = settings.ClientSecret,
            GrantType = "client_credentials",
            ResponseMethod = OAuthResponseMethod.Query,
            Scope = "anonymous",
            IncludeScopeInAccessTokenRequest = true,
            ExtraParameters = new[] { new KeyValuePair<string, string>("prompt", null) },
            TokenEndpoint = new Uri(EleadSettings.FortellisOAuthEndpoint),
            Tokens = (String.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens), null))
         };
         // Persists the tokens on every change, but only for settings loaded from storage;
         // settings created without storage have no Storage and are skipped.
         oauth.TokensChanged += (sender, e) =>
         {
            if (settings.Storage != null)
            {
               settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
               settings.Save();
            }
         };
         return oauth;
      }
      public override string Description => AddinDescription;
      /// <summary>
      /// Only a set whose Images collection exists but is empty triggers the fallback to the
      /// generic "EleadAddin" images; the chosen set is cached under the type.
      /// </summary>
      internal static ImageSet GetImage(string type)
      {
         return _cachedImages.GetOrAdd(type, key =>
         {
            var imgSet = ImageSet.FromResourcesOfCallingAssembly("Elead" + key);
            if(imgSet?.Images?.Any() == false)
            {
               imgSet = ImageSet.FromResourcesOfCallingAssembly("EleadAddin");
            }
            return imgSet;
         });

      }
      internal EleadSettings Settings { get; private set; }
      internal EleadApiClient Client { get; private set; }
      internal EleadCustomerRecordType Customers { get; private set; }

      public EleadAddin(string id) : base(id)
      {
      }

      public override ICrmConfiguration CreateConfiguration()
      {
         return new EleadConfig(this);
      }

      /// <summary>
      /// The order matters. Settings must exist before the OAuth client reads their credentials and
      /// tokens, and the API client must be initialized (subscription checked, base address chosen)
      /// before Customers can search. An unknown or inactive subscription makes InitializeAsync
      /// throw, so Load fails before any record types are set.
      /// </summary>
      public override async Task Load(IKeyValueStorage storage)
      {
         await InitializeSettingsAsync(storage).ConfigureAwait(false);
         await UpgradeSettingsAsync().ConfigureAwait(false);
         var oauth = CreateOAuthClient(Settings);
         await InitializeApiClientAsync(oauth).ConfigureAwait(false);
         Customers = new EleadCustomerRecordType(this);
         RecordTypes = new[] { Customers };
      }

      /// <summary>
      /// Without storage, defaults are used and Storage stays null, so token changes are not
      /// persisted and Save would throw.
      /// </summary>
      private async Task InitializeSettingsAsync(IKeyValueStorage storage)
      {
         if (storage == null)
         {
            Settings = new EleadSettings();
            return;
         }

         Settings = await EleadSettings.LoadAsync(storage).ConfigureAwait(false);
      }

      /// <summary>
      /// Only raises the stored version number and saves; no field is transformed. With
      /// CurrentVersion 1 and a default Version of 1, nothing is saved.
      /// </summary>
      private async Task UpgradeSettingsAsync()
      {
         if (Settings.Version < EleadSettings.CurrentVersion)
         {
            Logger.Info("Settings need to be upgraded, this may take a few seconds...");
            Settings.Version = EleadSettings.CurrentVersion;
            await Settings.Save().ConfigureAwait(false);
         }
      }
      /// <summary>
      /// Wraps the logging handler in an AuthorizingHandler given the OAuth client's RetryRequired
      /// and GetAccessTokenAsync, so requests are authorized through that OAuth client. EleadConfig
      /// uses this to build clients before the settings are saved.
      /// </summary>
      internal EleadApiClient CreateApiClient(OAuthClient oauth)
      {
         return new EleadApiClient(HttpClientFactory.Default.CreateHttpClient(
         inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), oauth.RetryRequired, oauth.GetAccessTokenAsync)));
      }
      internal async Task InitializeApiClientAsync(OAuthClient oauth)
      {
         Client = CreateApiClient(oauth);
         await Client.InitializeAsync(Settings.SubscriptionId).ConfigureAwait(false);
      }
      public override Task Unload()
      {
         return Task.CompletedTask;
      }

      /// <summary>
      /// Null parameters give an empty result; otherwise the search is passed to the Customers
      /// record type.
      /// </summary>
      public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
      {
         if(searchParameters is null)
         {
            return Array.Empty<AddressBookRecord>();
         }
         var recordType = Customers; 

         return (await recordType.SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();
      }
      
      /// <summary>
      /// Only AddressBookRecords whose Type is a CrmRecordType get an action. Both branches add a
      /// "ShowRecord" action; only the first passes the URL from GetPopUrl.
      /// </summary>
      public AddinAction[] GetActions(AddinRecord record)
      {
         var list = new List<AddinAction>();

         if (record != null)
         {
            if (record is AddressBookRecord ar)
            {
               if (!(ar.Type is CrmRecordType type))
               {
                  //unsupported feature
                  return list.ToArray();
               }

               if (type.SupportsShowRecord)
               {
                  list.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                  {
                     DisplayText = "Show " + type.Name,
                     ImageSet = GetImage(type.Name)
                  });
               }
               else
               {
                  list.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default)
                  {
                     DisplayText = "Show " + type.Name,
                     ImageSet = GetImage(type.Name)
                  });
               }
            }
         }

         return list.ToArray();
      }

      /// <summary>
      /// Handles only the "ShowRecord" action, compared ordinally and case-sensitively; any other
      /// or null action throws NotImplementedException.
      /// </summary>
      public Task DoAction(AddinAction addinAction)
      {
         if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
         {
            return ShowRecord(addinAction.Record);
         }
         throw new NotImplementedException();
      }

      /// <summary>
      /// Throws NotSupportedException when GetPopUrl returns no URL; otherwise opens the URL in the
      /// platform's browser.
      /// </summary>
      private Task ShowRecord(AddinRecord addinRecord)
      {
         if (addinRecord is null)
         {
            throw new ArgumentNullException(nameof(addinRecord));
         }

         string url = GetPopUrl(addinRecord);
         if(url is null)
         {
            throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
         }
         IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);
         return Task.CompletedTask;
      }
      private string GetPopUrl(AddinRecord addinRecord)
      {
         var id = addinRecord?.Id;
         return null;
      }
      /// <summary>
      /// typeId is not used because Customers is the only type. The empty JSON has no id, name,
      /// email or phones, so the record's display text is "Customer  ()".
      /// </summary>
      public AddressBookRecord CreateEmptyRecord(string typeId)
      {
         var json = new JObject();
         return Customers.GetAddressBookRecordFromJson(json);
      }

      /// <summary>
      /// Only new records without an Id are accepted. The record is validated (which may fill
      /// FirstName), written into its JSON and POSTed. The returned record is built from the
      /// server's response, so it carries the id the server assigned.
      /// </summary>
      public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
      {
         if (addressBookRecord is null)
         {
            throw new ArgumentNullException(nameof(addressBookRecord));
         }
         if (string.IsNullOrEmpty(addressBookRecord.Id) == false)
         {
            throw new NotSupportedException();
         }
         Customers.EnsureRequiredFieldsAreSet(addressBookRecord);
         var json = Customers.GetJsonFromAddressBookRecord(addressBookRecord);
         var customerJson = await Client.CreateCustomerAsync(json).ConfigureAwait(false);
         return Customers.GetAddressBookRecordFromJson(customerJson);
      }

      public Task Delete(AddressBookRecord addressBookRecord)
      {
         throw new NotSupportedException();
      }
   }
}
