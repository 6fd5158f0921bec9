/*
 * Resolves the settings for a product code, applies its branding and initializes the platform
 * encryption key from it. The discovery service is called first, and an on-disk cached result
 * stands in when that call fails with anything other than UserFriendlyException. Branding is then
 * taken from its own cache or fetched from the server. It is pushed into the BrandingHub, and the
 * discovery result is written back to the cache. PerformDiscovery wraps this with DoPostDiscovery,
 * which applies the Mac restriction, stores the product code, resets environment flags and
 * re-registers the platform. Only then are IsDiscovered and Discovered set and raised.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Domain.Managers
{
    public class DiscoveryManager : IDiscoveryManager
    {
        private readonly IDiscoveryService _discoveryService;

        public DiscoveryManager(IDiscoveryService discoveryService)
        {
            _discoveryService = discoveryService;
        }

        /// <summary>
        /// Throws for a null or empty code. Other failures are rethrown only when no cached copy
        /// can replace the missing data; a UserFriendlyException from the service is always
        /// rethrown unchanged.
        /// </summary>
        private async Task DoDiscovery(string productCode)
        {
            Logger.Trace();

            if (productCode.IsNullOrEmpty())
                throw new InvalidOperationException("Access Code!");

            var discoveryFile = PlatformExtensions.ForDiscoveryCache(Platform.Current, productCode);
            var brandingFile = PlatformExtensions.ForBrandingCache(Platform.Current, productCode);

            var cachedDiscoveryBytes = FileUtils.ReadAllBytesIfExists(discoveryFile);

            DiscoveryResult cachedDiscoveryResult = null;
            // A null read skips the cache load, leaving cachedDiscoveryResult null.
            if (cachedDiscoveryBytes != null)
            {
                try
                {
                    // A cache that cannot be parsed counts as absent, so a later service failure
                    // rethrows instead of falling back.
                    cachedDiscoveryResult = DiscoveryResult.LoadFromBytes(cachedDiscoveryBytes);
                }
                catch (Exception exception)
                {
                    cachedDiscoveryResult = null; // failed to load, possibly unencrypted contents..
                    Logger.Warning("Failed to load discovery result, possibly unencrypted (" + exception.Message + ")");
                }
            }

            DiscoveryResult dr;
            try
            {
                dr = await _discoveryService.PerformDiscovery(productCode);
            }
            catch (UserFriendlyException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Exception(e);

                if (cachedDiscoveryResult == null)
                    throw;

                dr = cachedDiscoveryResult; // fallback to an old cached contents..
            }

            // try load the branding cache, if present
            DiscoveryJsonBranding cachedBranding = null;
            try
            {
                var bytes = FileUtils.ReadAllBytesIfExists(brandingFile);
                if (bytes != null)
                    cachedBranding = DiscoveryJsonBranding.LoadFromBytes(bytes);
            }
            catch (Exception exception)
            {
                Logger.Warning("Failed to load cached branding, possibly unencrypted (" + exception.Message + ")");
            }

            var downloadBranding = true;
            // Cached branding is reused only when both caches loaded and both results carry a
            // branding URL; in every other case downloadBranding stays true.
            if (cachedBranding != null && cachedDiscoveryResult != null && !cachedDiscoveryResult.BrandingUrl.IsNullOrEmpty() && !dr.BrandingUrl.IsNullOrEmpty())
            {
                // we compare two urls, but in-fact that might change quite easily, so only compare the branding filename without the
                // query part of the url in that case...
                var url1 = new Uri(cachedDiscoveryResult.BrandingUrl).GetLeftPart(UriPartial.Path);
                var url2 = new Uri(dr.BrandingUrl).GetLeftPart(UriPartial.Path);
                downloadBranding = !url1.Equals(url2, StringComparison.OrdinalIgnoreCase);
            }

            // Codes starting with "dyn" in any case, or an uninitialized encryption key, force a
            // download whatever the URL comparison said.
            if (productCode.StartsWith("dyn", StringComparison.OrdinalIgnoreCase) || !Platform.Current.IsEncryptionKeyInitialized)
                downloadBranding = true;

            DiscoveryJsonBranding brandingFromServer = cachedBranding;
            // When a download is wanted but the result has no branding URL, the cached branding is
            // kept, which may be null.
            if (downloadBranding && !dr.BrandingUrl.IsNullOrEmpty())
            {
                // get the new branding from the server..
                try
                {
                    brandingFromServer = await _discoveryService.FetchBranding(dr);

                    var tmpEncryptionKey = brandingFromServer.TryGetStringOrDefault("GeneralEncryptionKeyString");

                    // The fetched branding is stored only after FetchBranding succeeds, so a later
                    // failed run can fall back to it.
                    FileUtils.WriteAllBytes(brandingFile, brandingFromServer.SaveToBytes());
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                    if (cachedBranding == null)
                        throw;
                    brandingFromServer = cachedBranding; // fallback to an old cached contents..
                }
            }

            // actually this is a temporary hack until reloading the application can be properly done..
            if (brandingFromServer != null && Branding.Current is BrandingHub bh)
            {
                // Clearing first keeps branding from an earlier discovery from mixing with the new
                // values.
                bh.ClearDynamicBranding();
                bh.PushDynamicBranding(brandingFromServer);
            }

            // Null when no branding was obtained; it is passed on to InitializeEncryptionKey as
            // is.
            var encryptionKey = brandingFromServer?.TryGetStringOrDefault("GeneralEncryptionKeyString");

            // first cache the discovery result for future references..
            FileUtils.WriteAllBytes(discoveryFile, dr.SaveToBytes());

            Platform.Current.InitializeEncryptionKey(encryptionKey);
        }

        public async Task PerformDiscovery(string productCode)
        {
            var isSelectorModeBefore = UcEnvironment.ProductCodeSelectorMode;
            await DoDiscovery(productCode);
            var isSelectorModeAfter = UcEnvironment.ProductCodeSelectorMode;

            // saveProductCode is false only when selector mode was on before discovery and off
            // after it; for example before true and after false gives false, and every other
            // combination gives true.
            DoPostDiscovery(productCode, isSelectorModeBefore == isSelectorModeAfter || isSelectorModeAfter);

            // These run only after DoPostDiscovery returns, so an exception from either step
            // leaves IsDiscovered and the event untouched.
            IsDiscovered = true;

            Discovered.Raise(this);
        }

        public bool IsDiscovered { get; private set; }

        public event EventHandler Discovered;

        private void DoPostDiscovery(string newProductCode, bool saveProductCode = true)
        {
            // we only restrict macos - not iOS
            if (Platform.Current.Kind == RuntimePlatformKind.Mac && !Branding.Behaviour.AllowMac.Value)
            {
                // Thrown before any preference or environment flag changes, so a rejected Mac code
                // leaves the stored code as it was.
                throw new UserFriendlyException(new TranslatedString("This software is not supported with the Access Code: <1>", newProductCode));
            }

            var oldProductCode = Preferences.Login.ProductCode;

            if (saveProductCode)
                Preferences.Login.ProductCode = newProductCode; // needs to be done afterwards, otherwise branding won't get applied..

            UcEnvironment.NewAccessCode = false;
            UcEnvironment.ChangingProductCode = null;

            // Compares against the previously stored code even when saveProductCode is false, so
            // Register still runs whenever the codes differ.
            if (oldProductCode != newProductCode)
            {
                Logger.Debug("Product code or version has been changed: " + oldProductCode + " -> " + newProductCode);
                Platform.Current.Register();
            }
        }

        public void Dispose()
        {
        }
    }
}
