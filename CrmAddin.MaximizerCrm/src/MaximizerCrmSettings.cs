/*
 * Holds the connection and entity settings for the CRM add-in and stores them as one JSON document
 * under the key config.json in an IKeyValueStorage. LoadAsync reads the document and binds that
 * storage, SaveTo writes the whole object and binds the storage it is given, and Save rewrites to
 * whichever storage was bound last.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MaximizerCrm
{
    internal class MaximizerCrmSettings
    {
        /// <summary>
        /// Entities starts out pointing at this same array, so settings objects built without a
        /// loaded list share these EntityType instances.
        /// </summary>
        public static readonly IEnumerable<EntityType> DefaultEntities = new[]
        {
            new EntityType {PluralName = "Companies", SingularName = "Company", Enabled = true},
            new EntityType {PluralName = "Contacts", SingularName = "Contact", Enabled = true},
            new EntityType {PluralName = "Individuals", SingularName = "Individual", Enabled = true},
        };

        public const int CurrentVersion = 1;

        internal MaximizerCrmSettings()
        {
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] 
        public int Version { get; set; } = CurrentVersion;

        public string Url { get; set; }

        public bool MaximizerCloud { get; set; }
        
        public string Tokens { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
        
        public string Database { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public IEnumerable<EntityType> Entities { get; set; } = DefaultEntities;

        internal static async Task<MaximizerCrmSettings> LoadAsync(IKeyValueStorage storage)
        {
            // A missing key gives defaults with no bound Storage, so Save throws
            // ArgumentNullException until SaveTo binds one.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);

                // Storage is internal, so Newtonsoft's default rules neither write nor read it
                // from the JSON; it is bound here instead.
                var settings = JObject.Parse(json).ToObject<MaximizerCrmSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new MaximizerCrmSettings();
        }

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Relies on Storage having been bound by LoadAsync or SaveTo.
        /// </summary>
        internal Task Save()
        {
            return SaveTo(Storage);
        }

        /// <summary>
        /// Writes the whole object as indented JSON under "config.json", replacing the previous
        /// contents; later Save calls write to the same storage.
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            Storage = storage;

            var serializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, serializer);
            return storage.SetString("config.json", json.ToString(Formatting.Indented));
        }
    }

    public class EntityType
    {
        public string PluralName { get; set; }

        public string SingularName { get; set; }

        public bool Enabled { get; set; }
    }
}
