/*
 * Converts the service's flat settings dictionary, whose keys take the form "section::name", to
 * and from the application's ConfigurationBlob, its preferences and its policy list. Hotkey,
 * start-up and dialing settings go into the three add-in blobs, and a small set of keys is copied
 * to and from configuration items through a fixed name map. MapDaldevanToConfig and
 * MapDaldevanToPrefs apply what the server sent; MapConfigToDaldevan and MapPrefsToDaldevan build
 * the dictionary that is sent back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Addin.Hotkey;
using IXRIRIX.Common.Addin.StartAutomatically;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Telephony;
using AddinDialing = IXRIRIX.Common.Addin.Dialing;
using AddinHotkey = IXRIRIX.Common.Addin.Hotkey;
using AddinStartAutomatically = IXRIRIX.Common.Addin.StartAutomatically;

namespace Device.Daldevan.Utils;

internal static class MapUtils
{
    /// <summary>
    /// Each preference changes only when its key is present and its value parses; otherwise the
    /// current preference stays as it is.
    /// </summary>
    public static void MapDaldevanToPrefs(this Dictionary<string, string> daldevan)
    {
        if (daldevan.TryGetValue("logPage::sendAnonymousStats", out var b) &&
            bool.TryParse(b, out var send))
            Preferences.Analytics.SendAnalytics = send;

        if (daldevan.TryGetValue("logPage::loggingLevel", out var a) &&
            a.TryToEnum(typeof(LogLevel), true, out var o))
            Preferences.Misc.LogLevel = (LogLevel)o;
    }

    public static void MapPrefsToDaldevan(this Dictionary<string, string> daldevan)
    {
        // bool.ToString writes "True" or "False", which bool.TryParse above reads back.
        daldevan["logPage::sendAnonymousStats"] = Preferences.Analytics.SendAnalytics.ToString();
        daldevan["logPage::loggingLevel"] = Preferences.Misc.LogLevel.ToString();
    }

    public static void MapDaldevanToConfig(this Dictionary<string, string> daldevan, ConfigurationBlob cfg)
    {
        // All three add-ins are always written and enabled. A missing key becomes an empty hotkey
        // or false, and each add-in configuration is stored as its own serialized string.
        cfg.Addins["HotkeyAddin"] = new ConfigurationBlob.AddinBlob
        {
            Enabled = true,
            Configuration = new AddinHotkey.Configuration
            {
                MakeCallHotkey = daldevan.GetValueOrDefault("hotkey::makeCall", string.Empty)
            }.Save()
        };

        cfg.Addins["StartAutomaticallyAddin"] = new ConfigurationBlob.AddinBlob
        {
            Enabled = true,
            Configuration = new AddinStartAutomatically.Configuration
            {
                StartAutomatically =
                    daldevan.GetValueOrDefault("interface::applicationLoadAtWindowsStartup",
                        bool.FalseString).ToSafe<bool>()
            }.Save()
        };

        cfg.Addins["DialingAddin"] = new ConfigurationBlob.AddinBlob
        {
            Enabled = true,
            Configuration = new AddinDialing.Configuration
            {
                OcrDialing = daldevan.GetValueOrDefault("dialing::screenDialing", bool.FalseString)
                    .ToSafe<bool>(),
                ClipboardDialing =
                    daldevan.GetValueOrDefault("dialing::clipboardDialing", bool.FalseString).ToSafe<bool>(),
                FocusDialing = daldevan.GetValueOrDefault("dialing::focusDialing", bool.FalseString).ToSafe<bool>()
            }.Save()
        };

        // Keys are matched case-insensitively and values are copied verbatim, e.g.
        // "interface::connectedHideDelay" = "5" becomes
        // cfg.Items["ConfigurationItems.PreviewWindowTtl"] = "5"; unmapped keys are ignored.
        foreach (var p in daldevan)
        {
            if (DaldevanToIntegratorMap.TryGetValue(p.Key, out var to))
                cfg.Items[to] = p.Value;
        }
    }

    public static void MapConfigToDaldevan(this ConfigurationBlob cfg, Dictionary<string, string> daldevan)
    {
        // Only add-ins present in the blob are written back. A present add-in with an empty
        // configuration sends an empty hotkey or false flags.
        if (cfg.Addins.TryGetValue("HotkeyAddin", out var hotkeyAddin))
        {
            var hc = hotkeyAddin.Configuration.IsNullOrEmpty()
                ? null
                : AddinHotkey.Configuration.Load(hotkeyAddin.Configuration);

            daldevan["hotkey::makeCall"] = hc?.MakeCallHotkey ?? string.Empty;
        }

        if (cfg.Addins.TryGetValue("StartAutomaticallyAddin", out var startAutomaticallyAddin))
        {
            var sac = startAutomaticallyAddin.Configuration.IsNullOrEmpty()
                ? null
                : AddinStartAutomatically.Configuration.Load(startAutomaticallyAddin.Configuration);

            daldevan["interface::applicationLoadAtWindowsStartup"] = (sac?.StartAutomatically ?? false).ToString();
        }

        if (cfg.Addins.TryGetValue("DialingAddin", out var dialingAddin))
        {
            var dc = dialingAddin.Configuration.IsNullOrEmpty()
                ? null
                : AddinDialing.Configuration.Load(dialingAddin.Configuration);

            daldevan["dialing::screenDialing"] = (dc?.OcrDialing ?? false).ToString();
            daldevan["dialing::clipboardDialing"] = (dc?.ClipboardDialing ?? false).ToString();
            daldevan["dialing::focusDialing"] = (dc?.FocusDialing ?? false).ToString();
        }

        foreach (var p in cfg.Items)
        {
            if (IntegratorToDaldevanMap.TryGetValue(p.Key, out var to))
                daldevan[to] = p.Value;
        }
    }

    private static readonly Dictionary<string, string> DaldevanToIntegratorMap =
        new(StringComparer.OrdinalIgnoreCase)
        {
            { "interface::showCallNotificationPreview", "ConfigurationItems.ShowPreviewForCallNotifications" },
            { "interface::showMissedCallPreview", "ConfigurationItems.ShowPreviewForMissedCalls" },
            { "interface::connectedHideDelay", "ConfigurationItems.PreviewWindowTtl" },
            { "interface::previewWindowAlwaysOnTop", "ConfigurationItems.PreviewWindowAlwaysOnTop" },
            { "interface::showContactInEditMode", "ConfigurationItems.PreferEditAction" }
        };

    private static readonly Dictionary<string, ControlledFeature> DaldevanToControlledFeatureMap =
        new(StringComparer.OrdinalIgnoreCase)
        {
            { "configOptions::useLocalhostAPI", ControlledFeature.IntegratorApi },
            { "core::showUseConfigurationWindow", ControlledFeature.UserConfiguration },
            { "core::permittedToLogin", ControlledFeature.Login },
            { "configOptions::canConfigureCustomEvents", ControlledFeature.UserCustomEvents },
            { "menuOptions::canShowAddressBook", ControlledFeature.AddressBook }
        };

    /// <summary>
    /// Built by swapping the keys and values of DaldevanToIntegratorMap, so that map's values must
    /// stay unique, or ToDictionary throws during static initialization. The field must also stay
    /// declared below it, because static initializers run in textual order.
    /// </summary>
    private static readonly Dictionary<string, string> IntegratorToDaldevanMap =
        DaldevanToIntegratorMap.ToDictionary(d => d.Value, d => d.Key);

    /// <summary>
    /// Each key that names a controlled feature and has a parseable boolean becomes a Policy, e.g.
    /// "core::permittedToLogin" = "false" gives an inactive Login policy. Every other entry,
    /// including unrelated keys or a value such as "yes", is logged as a warning and skipped.
    /// </summary>
    internal static Policy[] MapDaldevanToPolicies(this Dictionary<string, string> axiki)
    {
        var ret = new List<Policy>();

        foreach (var v in axiki)
        {
            if (DaldevanToControlledFeatureMap.TryGetValue(v.Key, out var f) &&
                bool.TryParse(v.Value, out var value))
            {
                ret.Add(new Policy
                {
                    Id = v.Key,
                    PolicyFeature = f,
                    IsActive = value
                });
            }
            else
            {
                Logger.Warning($"Couldn't map policy {v.Key} ({v.Value})!");
            }
        }

        return ret.ToArray();
    }
}
