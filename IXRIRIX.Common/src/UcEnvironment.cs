using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common
{
    // Process-wide state: start options, restart count, and values derived from branding and preferences.
    public static class UcEnvironment
    {
        public static bool IsX { get; set; }
        public static string AppFriendlyName { get; set; }
        public static bool Verbose { get; set; }
        public static bool NoCloudConfig { get; set; }
        public static bool NewAccessCode { get; set; }
        public static bool DisableBusyLight { get; set; }
        public static bool IsMemoryCache { get; set; }
        public static bool WithDemoDevice { get; set; }
        public static bool NoUi { get; set; }
        public static bool TapiConfiguration { get; set; }
        public static bool Relogin { get; set; }
        public static bool SipDisableRingingSound { get; set; }
        public static string PartnerUser { get; set; }
        public static string PartnerPreviousUser { get; set; }
        public static string PartnerTel { get; set; }
        public static string PartnerApiAddress { get; set; }
        public static string ProductCodeOverride { get; set; }
        public static string ChangingProductCode { get; set; }
        public static string PipeNameOverride { get; set; }
        public static string VersionOverride { get; set; }
        public static string SystemAppDataPath { get; set; }
        public static string SystemProgramDataPath { get; set; }
        public static string SystemLogsPath { get; set; }
        public static int RestartNumber { get; set; }

        public static int ProcessId { get; } = Process.GetCurrentProcess().Id;

        public static bool IsFirstRestart => RestartNumber == 0;

        public static bool IsPartnerMode => !PartnerUser.IsNullOrEmpty();

        public static string PipeNameOrOverride => PipeNameOverride.IsNullOrEmpty() ? $"Integrator-{Process.GetCurrentProcess().SessionId}" : PipeNameOverride;

        public static System.Version Version => System.Version.TryParse(VersionOverride, out var v)
            ? v
            : (Assembly.GetEntryAssembly() ?? typeof(UcEnvironment).Assembly).GetName().Version;

        public static string AppName => BrandingString("ProductNameString") ?? AppFriendlyName;

        // Product code pinned by the branding, if any.
        private static string BrandedProductCode => BrandingString("ProductCodeString");

        public static string ProductCode => Preferences.Preferences.Login.ProductCode.IsNullOrEmpty() ? BrandedProductCode : Preferences.Preferences.Login.ProductCode;

        public static string ProductCodeOrOverride => ProductCodeOverride.IsNullOrEmpty() ? ProductCode : ProductCodeOverride;

        public static string FixedProductCode => BrandedProductCode ?? ProductCodeOrOverride;

        public static bool IsProductCodeStoredInPreferences => !Preferences.Preferences.Login.ProductCode.IsNullOrEmpty();

        // A code from the command line is known once discovered (stored); until then the access code screen looks it up.
        public static bool IsProductCodeKnown => !NewAccessCode && ChangingProductCode == null && !ProductCodeOrOverride.IsNullOrEmpty() && ProductCodeOrOverride == ProductCode;

        public static string ResolvedAccessCode => ChangingProductCode ?? ProductCodeOrOverride;

        public static bool CanChangeProductCode => !IsPartnerMode && BrandedProductCode.IsNullOrEmpty();

        public static bool ProductCodeSelectorMode => Branding.Branding.Login.AccessCodeMap.Value?.Count > 0;

        public static string Environment => ProductCodeSelectorMode ? Branding.Branding.Login.AccessCodeMap.Value[ProductCodeOrOverride] : null;

        public static string PbxPlatform => BrandingString("PbxPlatformString");

        public static string Server => BrandingString("ProfileServerString");

        public static int? Port => int.TryParse(BrandingString("XsiCtiPortInteger"), out var port) ? port : null;

        public static string CaCerts => BrandingString("CaCertsString");

        public static bool CheckLicense => BrandingFlag("BehaviorCheckLicenseBoolean", true);

        public static bool CheckPolicy => BrandingFlag("BehaviorCheckPolicyBoolean", true);

        public static bool IsRelatedDataEnabled => BrandingFlag("GeneralRelatedDataEnabledBoolean", false);

        public static bool IsCallCenterEnabled => BrandingFlag("GeneralCallCenterEnabledBoolean", false);

        public static string EulaResource => ResourceFile("EulaResourceString");

        public static string NoticesResource => ResourceFile("NoticesResourceString");

        public static LoginAdvancedOptions LoginAdvancedOptions => Branding.Branding.Current.TryGetStringArray("LoginAdvancedOptionsStringArray")
            .Aggregate(LoginAdvancedOptions.None, (acc, s) => s.TryToEnum<LoginAdvancedOptions>(out var o) ? acc | o : acc);

        public static ConnectionMethod ConnectionMethod => Preferences.Preferences.Default.GetStringOrDefault("Login.ConnectionMethod").ToSafeEnum(ConnectionMethod.Client);

        public static DirectoryMode DirectoryMode => Preferences.Preferences.Default.GetStringOrDefault("Login.DirectoryMode").ToSafeEnum(DirectoryMode.AutoDetect);

        // Add-ins unlocked by code or by a V3 import (type full names), kept in preferences.
        public static string[] UnlockedAddins
        {
            get => Preferences.Preferences.Default.GetStringArray("Addins.Unlocked");
            set => Preferences.Preferences.Default.SetStringArray("Addins.Unlocked", value);
        }

        public static void SetConfigWizardConfigured() => Preferences.Preferences.Default.SetString("Misc.ConfigWizardConfigured", true.ToString());

        public static IEnumerable<DeviceType> GetDevices(string brandingKey) => Branding.Branding.Current.TryGetStringArray(brandingKey)
            .Select(s => s.TryToEnum<DeviceType>(out var d) ? (DeviceType?)d : null).Where(w => w.HasValue).Select(s => s.Value).ToArray();

        public static string BuildHelpUrl() => BrandingString("HelpUrlString")?.Replace("%lang%", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower());

        // Puts the branding that discovery cached for the current access code in force, as DiscoveryManager does after a discovery.
        public static void LoadDiscoveredBranding()
        {
            var productCode = ProductCodeOrOverride;
            if (productCode.IsNullOrEmpty())
                return;
            try
            {
                var bytes = FileUtils.ReadAllBytesIfExists(Platform.Platform.Current.ForBrandingCache(productCode));
                if (bytes == null)
                    return;
                var branding = DiscoveryJsonBranding.LoadFromBytes(bytes);
                if (Branding.Branding.Current is BrandingHub bh)
                {
                    bh.ClearDynamicBranding();
                    bh.PushDynamicBranding(branding);
                }
                Platform.Platform.Current.InitializeEncryptionKey(branding.TryGetStringOrDefault("GeneralEncryptionKeyString"));
            }
            catch (System.Exception e)
            {
                Logger.Warning("Failed to load cached branding (" + e.Message + ")");
            }
        }

        private static string BrandingString(string key) => Branding.Branding.Current.TryGetStringOrDefault(key).NullIfEmpty();

        private static bool BrandingFlag(string key, bool defaultValue) => Branding.Branding.Current.TryGetStringOrDefault(key).ToSafe(defaultValue);

        private static string ResourceFile(string key)
        {
            var name = BrandingString(key);
            if (name == null)
                return null;
            var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name);
            return File.Exists(path) ? path : null;
        }
    }
}
