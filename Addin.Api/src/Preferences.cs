/*
 * Keeps the registered API applications as compact JSON in the default preferences store under
 * "Addins.ApiAddin". Save overwrites that entry. Load returns a new, empty instance when the
 * stored string does not deserialize.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;

namespace Addin.Api
{
    [Serializable]
    public class Preferences
    {
        public const string PreferencesKey = "Addins.ApiAddin";

        public void Save()
        {
            IXRIRIX.Common.Preferences.Preferences.Default.SetString(
                PreferencesKey, this.SerializeToJson(Formatting.None));
        }

        public static Preferences Load()
        {
            return IXRIRIX.Common.Preferences.Preferences.Default
                       .GetString(PreferencesKey)
                       .TryDeserializeJson<Preferences>(out var pref)
                ? pref
                : new Preferences();
        }
        
        /// <summary>
        /// Keyed by application id; the WebSocket connect check only tests whether a key exists.
        /// </summary>
        public Dictionary<Guid, AllowedApplication> Applications { get; } = new Dictionary<Guid, AllowedApplication>();
        
        [Serializable]
        public class AllowedApplication
        {
            public bool Enabled { get; set; }
            public Guid Id { get; set; }
            public string Name { get; set; }
        }
    }
}
