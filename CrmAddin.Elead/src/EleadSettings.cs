/*
 * Holds the add-in's settings and stores them as indented JSON under the key "config.json" in a
 * key-value storage, together with constants for the token, subscription and customer endpoints.
 * LoadAsync keeps the storage it read from so that Save can write back to it. Settings created any
 * other way have no Storage.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Elead
{
   internal class EleadSettings
   {
      [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
      public int Version { get; set; } = 1;

      public string ClientId { get; set; }
      public string ClientSecret { get; set; }
      public string OAuthTokens { get; set; }
      public string SubscriptionId { get; set; }

      /// <summary>
      /// Internal, so the default JSON serializer leaves it out of config.json.
      /// </summary>
      internal IKeyValueStorage Storage { get; private set; }

      internal static async Task<EleadSettings> LoadAsync(IKeyValueStorage storage)
      {
         // When the key is absent, the new defaults have no Storage, so Save would throw until
         // SaveTo is given a storage.
         if (await storage.HasKey("config.json").ConfigureAwait(false))
         {
            var es = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<EleadSettings>();
            es.Storage = storage;
            return es;
         }
         return new EleadSettings();
      }

      internal Task Save()
      {
         return SaveTo(Storage);
      }

      internal const int CurrentVersion = 1;
      internal const string FortellisOAuthEndpoint = "https://identity.fortellis.io/oauth2/aus1p1ixy7YL8cMq02p7/v1/token";
      internal const string FortellisSubscriptionsEndpoint = "https://subscriptions.fortellis.io/v1/solution/subscriptions";
      internal const string ProductionBaseAddress = "https://api.fortellis.io/sales/v1/elead/customers";
      internal const string TestBaseAddress = "https://api.fortellis.io/cdk-test/sales/v1/elead/customers";

      internal Task SaveTo(IKeyValueStorage storage)
      {
         if (storage == null)
         {
            throw new ArgumentNullException(nameof(storage));
         }

         var ser = JsonSerializer.CreateDefault();

         return storage.SetString("config.json",
             JObject.FromObject(this, ser).ToString(Formatting.Indented));
      }
   }
}
