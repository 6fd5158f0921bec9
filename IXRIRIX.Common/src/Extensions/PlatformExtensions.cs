/*
 * Extensions on IPlatform. They create the integrator folders, build cache file paths and manage a
 * crash flag file under the app data folder. They also show an exception as an error dialog. A
 * crash is marked by the presence of the flag file alone: SetCrashFlag writes an empty file,
 * CheckCrashFlagPresent tests that it exists, and DropCrashFlag deletes it. EnsureFolders creates
 * the app data folder that these paths sit under.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Extensions
{
    public static class PlatformExtensions
    {
        public static void EnsureFolders(this IPlatform p)
        {
            FileUtils.EnsureDirectory(p.IntegratorProgramDataFolder);
            FileUtils.EnsureDirectory(p.IntegratorTempFolder);
            FileUtils.EnsureDirectory(p.IntegratorLogsFolder);
            FileUtils.EnsureDirectory(p.IntegratorAppDataFolder);
        }

        public static void DropCrashFlag(this IPlatform p)
        {
            FileUtils.Delete(p.ForCrashFlag());
        }

        public static bool CheckCrashFlagPresent(this IPlatform p)
        {
            return File.Exists(p.ForCrashFlag());
        }

        public static void SetCrashFlag(this IPlatform p)
        {
            FileUtils.WriteAllText(p.ForCrashFlag(), string.Empty);
        }

        public static string ForDiscoveryCache(this IPlatform p, string productCode)
        {
            return Path.Combine(p.IntegratorAppDataFolder, $"{productCode}.discovery");
        }

        public static string ForBrandingCache(this IPlatform p, string productCode)
        {
            return Path.Combine(p.IntegratorAppDataFolder, $"{productCode}.resources");
        }

        /// <summary>
        /// Goes into a "CrmAddins" subfolder, which EnsureFolders does not create.
        /// </summary>
        public static string ForCrmAddinCache(this IPlatform p, string addinId)
        {
            return Path.Combine(p.IntegratorAppDataFolder, "CrmAddins", $"{addinId}.cache");
        }

        /// <summary>
        /// Sibling file of the add-in cache, named "&lt;addinId&gt;.cache.last".
        /// </summary>
        public static string ForCrmAddinCacheWriteTime(this IPlatform p, string addinId)
        {
            return Path.Combine(p.IntegratorAppDataFolder, "CrmAddins", $"{addinId}.cache.last");
        }

        public static string ForBadXsiUrls(this IPlatform p)
        {
            return Path.Combine(p.IntegratorAppDataFolder, $"bad_xsi_urls.txt");
        }

        public static string ForCrashFlag(this IPlatform p)
        {
            return Path.Combine(p.IntegratorAppDataFolder, "crash.flag");
        }

        /// <summary>
        /// A UserFriendlyException, either e itself or the first one found among its inner
        /// exceptions, supplies the translated message. Otherwise the message comes from the
        /// enumerated exception that has no InnerException. If neither is found, e.Message is
        /// shown.
        /// </summary>
        public static Task ShowException(this IPlatform p, Exception e, string title = "Error")
        {
            string message = e.Message;
            var ufEx = (e as UserFriendlyException)
                ?? e.EnumerateInnerExceptions()
                .OfType<UserFriendlyException>()
                .FirstOrDefault();
            if (ufEx != null)
            {
                message = ufEx.TranslatedMessage;
                if (!StringExtensions.IsNullOrEmpty(ufEx.TranslatedTitle))
                {
                    title = ufEx.Title;
                }
            }
            else
            {
                var lastEx = e.EnumerateInnerExceptions()
                    .LastOrDefault(m => m.InnerException == null);
                if (lastEx != null)
                {
                    message = lastEx.Message;
                }
            }

            return p.ShowError(title, message);
        }

        public static bool IsMobile(this IPlatform p)
        {
            // Only Android and iOS count as mobile.
            return p.Kind == RuntimePlatformKind.Android || p.Kind == RuntimePlatformKind.iOS;
        }
    }
}
