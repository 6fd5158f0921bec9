/*
 * Keeps the translator's language in step with the "Misc.Language" preference. The constructor
 * subscribes to StringSet, applies the stored value once, and reports that value as an analytics
 * event.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.VoIP.Services;

namespace IXRIRIX.Domain.Managers
{
    public class PreferencesManager : IPreferencesManager
    {
        public PreferencesManager()
        {
            Preferences.Default.StringSet += PrefsOnStringSet;
            // Applying the stored value here makes the translator match preferences before any
            // change event has fired.
            foreach (var key in new[] {"Misc.Language"})
            {
                OnPreferencesSet(key, Preferences.Default.GetStringOrDefault(key));
            }

            var lang = Preferences.Default.GetStringOrDefault("Misc.Language");
            Analyst.Current.TrackEvent("Preferences.Language",
                DictionaryUtils.CreateStringDictionaryAndAdd("Language", lang));
        }

        private void PrefsOnStringSet(object sender, StringSetEventArgs e)
        {
            OnPreferencesSet(e.Key, e.Value);
        }



        /// <summary>
        /// Only "Misc.Language" is handled and other keys are ignored; an unrecognized value falls
        /// back to English.
        /// </summary>
        private void OnPreferencesSet(string name, string value)
        {
            switch (name)
            {
                case "Misc.Language":
                    Translator.Default.Language = value.ToSafeEnum(Language.English);
                    break;
            }
        }
    }
}
