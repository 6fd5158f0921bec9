/*
 * Holds a configuration document: free-form items, endpoint and related-record switches, and
 * per-addin settings, and round-trips it through JSON. MergeWith layers one blob on top of this
 * one and then strips the keys listed in a second, so a partial update and a set of deletions
 * apply in one step. Save writes indented JSON with enum names as text, and Load reads it back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IXRIRIX.Common.Extensions;

namespace  IXRIRIX.Common.Core
{
    [Serializable]
    public class ConfigurationBlob
    {
        /// <summary>
        /// The collections start empty rather than null, so an instance built in code can be merged
        /// and saved right away.
        /// </summary>
        public HashSet<string> DisabledRelatedRecordTypes { get; set; } = new HashSet<string>();
        public HashSet<string> DisabledEndpoints { get; set; } = new HashSet<string>();
        public Dictionary<string, string> Items { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> EndpointsNames { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, AddinBlob> Addins { get; set; } = new Dictionary<string, AddinBlob>();
        public Dictionary<string, CrmAddinBlob> CrmAddins { get; set; } = new Dictionary<string, CrmAddinBlob>();

        private static readonly JsonSerializerSettings CfgJsonSerializerSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented
        };

        static ConfigurationBlob()
        {
            // Registered once here, so Save writes enums such as CacheFrequencyUnit and OsabKind
            // by name instead of by number.
            CfgJsonSerializerSettings.Converters.Add(new StringEnumConverter());
        }


        [Serializable]
        public class CrmAddinBlob
        {
            /// <summary>
            /// Enabled starts true, so an addin blob whose JSON lacks the field counts as enabled.
            /// CacheFrequencyMinutes falls back to 60 in the same way.
            /// </summary>
            public bool Enabled { get; set; } = true;
            public bool EnableActivitiesOnInternalNumbers { get; set; }
            public bool RelatedDataEnabled { get; set; }
            public bool CreateActivityOnCallEnd { get; set; }
            public bool ShowActivityOnCall { get; set; }
            public bool Cached { get; set; }
            public string Name { get; set; }
            public string ConfigurationHash { get; set; }
            public int Priority { get; set; }
            [Obsolete("Use CacheFrequency + CacheFrequencyUnit instead")]
            public int CacheFrequencyMinutes { get; set; } = 60;
            public int CacheFrequency { get; set; }
            public CacheFrequencyUnit CacheFrequencyUnit { get; set; }
            public string CrmAddinTypeId { get; set; }
            public CrmActivityAutoPopOption AutoPopOption { get; set; }
            public OsabKind OsabKind { get; set; }

            /// <summary>
            /// This is the only constructor, so every CrmAddinBlob carries its addin type id from
            /// the moment it is created.
            /// </summary>
            public CrmAddinBlob(string typeId)
            {
                this.CrmAddinTypeId = typeId;
            }
        }

        [Serializable]
        public class AddinBlob
        {
            public bool Enabled { get; set; }
            public string Configuration { get; set; }
        }

        /// <summary>
        /// Passing neither argument clears every collection. Otherwise, updater entries overwrite
        /// keys of the same name and its sets are unioned in. Then remover entries are deleted by
        /// key or by member, and their values are ignored. Because removal runs after the update, a
        /// key found in both ends up absent. For example, Items {a:1} with updater {a:2, b:3} and
        /// remover {b:x} leaves {a:2}.
        /// </summary>
        public void MergeWith(ConfigurationBlob updater = null, ConfigurationBlob remover = null)
        {
            if (updater == null && remover == null)
            {
                this.Addins.Clear();
                this.CrmAddins.Clear();
                this.DisabledEndpoints.Clear();
                this.DisabledRelatedRecordTypes.Clear();
                this.EndpointsNames.Clear();
                this.Items.Clear();
                return;
            }

            if (updater != null)
            {
                foreach (var o in updater.Items.ToEnumerableWithNullCheck())
                    this.Items[o.Key] = o.Value;
                if (updater.Addins != null) foreach (var o in updater.Addins.ToEnumerableWithNullCheck())
                    this.Addins[o.Key] = o.Value;
                if (updater.CrmAddins != null) foreach (var o in updater.CrmAddins.ToEnumerableWithNullCheck())
                    this.CrmAddins[o.Key] = o.Value;
                // Sets merge by union, and HashSet.Add ignores members that are already present.
                if (updater.DisabledEndpoints != null) foreach (var o in updater.DisabledEndpoints.ToEnumerableWithNullCheck())
                    this.DisabledEndpoints.Add(o);
                if (updater.DisabledRelatedRecordTypes != null) foreach (var o in updater.DisabledRelatedRecordTypes.ToEnumerableWithNullCheck())
                    this.DisabledRelatedRecordTypes.Add(o);
                if (updater.EndpointsNames != null) foreach (var o in updater.EndpointsNames.ToEnumerableWithNullCheck())
                    this.EndpointsNames[o.Key] = o.Value;
            }

            if (remover != null)
            {
                foreach (var o in remover.Items.ToEnumerableWithNullCheck())
                    this.Items.Remove(o.Key);
                if (remover.Addins != null) foreach (var o in remover.Addins.ToEnumerableWithNullCheck()) this.Addins.Remove(o.Key);
                if (remover.CrmAddins != null) foreach (var o in remover.CrmAddins.ToEnumerableWithNullCheck()) this.CrmAddins.Remove(o.Key);
                if (remover.DisabledEndpoints != null) foreach (var o in remover.DisabledEndpoints.ToEnumerableWithNullCheck())
                    this.DisabledEndpoints.Remove(o);
                if (remover.DisabledRelatedRecordTypes != null) foreach (var o in remover.DisabledRelatedRecordTypes.ToEnumerableWithNullCheck())
                    this.DisabledRelatedRecordTypes.Remove(o);
                if (remover.EndpointsNames != null) foreach (var o in remover.EndpointsNames.ToEnumerableWithNullCheck()) this.EndpointsNames.Remove(o.Key);
            }
        }

        public string Save()
        {
            return ObjectExtensions.SerializeToJson(this, CfgJsonSerializerSettings);
        }

        /// <summary>
        /// Uses Json.NET's default settings rather than CfgJsonSerializerSettings. Json.NET reads
        /// enum names as well as numbers either way.
        /// </summary>
        public static ConfigurationBlob Load(string value)
        {
            return JsonConvert.DeserializeObject<ConfigurationBlob>(value);
        }
    }
}
