using System;
using System.Linq;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Preferences
{
    // Process-wide user preferences; typed accessors over Default's "Area.Name" string keys.
    public static class Preferences
    {
        public static IPreferences Default { get; private set; }

        public static void Initialize(IPreferences preferences)
        {
            Default = preferences;
        }

        public static class Misc
        {
            public static LogLevel LogLevel
            {
                get
                {
                    var v = Default?.GetString("Misc.LogLevel");
                    if (v != null && v.TryToEnum<LogLevel>(out var level)) return level;
                    try { return Branding.Branding.General.LogLevel.Value; }
                    catch (Exception) { return LogLevel.Debug; }
                }
                set => Default.SetString("Misc.LogLevel", value.ToString());
            }

            public static bool IgnoreInvalidCertificates => Default.GetString("Misc.IgnoreInvalidCertificates").ToSafe(false);
        }

        public static class Login
        {
            public static string ProductCode
            {
                get => Default.GetString("Login.ProductCode");
                set => Default.SetString("Login.ProductCode", value);
            }
        }

        public static class Analytics
        {
            public static bool SendAnalytics
            {
                get => Default.GetString("Analytics.SendAnalytics").ToSafe(Branding.Branding.Analytics.SendDefaultValue.Value);
                set => Default.SetString("Analytics.SendAnalytics", value.ToString());
            }
        }

        public static class Audio
        {
            public class PrefAudioDeviceInfo
            {
                public string Id { get; set; }
                public string Name { get; set; }
            }

            public static PrefAudioDeviceInfo[] Headsets
            {
                get => Get("Audio.Headsets");
                set => Set("Audio.Headsets", value);
            }

            public static PrefAudioDeviceInfo[] Microphones
            {
                get => Get("Audio.Microphones");
                set => Set("Audio.Microphones", value);
            }

            public static PrefAudioDeviceInfo[] Ringers
            {
                get => Get("Audio.Ringers");
                set => Set("Audio.Ringers", value);
            }

            private static PrefAudioDeviceInfo[] Get(string key)
            {
                var json = Default.GetString(key);
                if (json.IsNullOrEmpty()) return new PrefAudioDeviceInfo[0];
                try { return JsonConvert.DeserializeObject<PrefAudioDeviceInfo[]>(json) ?? new PrefAudioDeviceInfo[0]; }
                catch (JsonException) { return new PrefAudioDeviceInfo[0]; }
            }

            private static void Set(string key, PrefAudioDeviceInfo[] value) =>
                Default.SetString(key, value == null ? null : JsonConvert.SerializeObject(value));
        }
    }
}
