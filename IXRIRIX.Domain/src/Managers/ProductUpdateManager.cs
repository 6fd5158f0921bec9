/*
 * Checks for a newer product version in a background loop that the constructor starts. It applies
 * the version through VersionCheckerService unless branding disables updates, the product code is
 * empty, no action is needed, or the version was declined before. The loop wakes every second and
 * checks once nextCheck has passed: first about 15 s after start, then a day after each check, or
 * 15 s while the product code is empty. LastVersion keeps the latest result and feeds
 * DownloadLastVersion and InstallLastVersion. Dispose cancels the loop.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;

namespace IXRIRIX.Domain.Managers
{
    public class ProductUpdateManager : IProductUpdateManager, IDisposable
    {
        private readonly UcSession _session;
        private readonly RunningTask _task;

        private string ProductCode
        {
            get { return UcEnvironment.ProductCodeOrOverride; }
        }

        private string IgnoredVersion
        {
            get { return Preferences.Default.GetStringOrDefault("Misc.IgnoredVersion"); }
            set { Preferences.Default.SetString("Misc.IgnoredVersion", value); }
        }
        
        private VersionResult _lastVersion;
        public VersionResult LastVersion
        {
            get { return _lastVersion; }
            private set
            {
                // The first result is always stored. Later ones replace it only when NewVersion
                // differs, so a repeated check for the same version raises no LastVersionChanged.
                if (_lastVersion == null || _lastVersion.NewVersion != value.NewVersion)
                {
                    _lastVersion = value;
                    LastVersionChanged?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Needs a completed check first; the file takes the last segment of DownloadUrl as its
        /// name and goes into the integrator temp folder.
        /// </summary>
        public Task DownloadLastVersion(CancellationToken ct, Action<double> progress)
        {
            if (LastVersion == null)
            {
                throw new InvalidOperationException("Last version is missing");
            }

            var downloadPath = Path.Combine(Platform.Current.IntegratorTempFolder, Path.GetFileName(LastVersion.DownloadUrl));
            return VersionCheckerService.Default.DownloadWithProgress(downloadPath, LastVersion, ct, progress);
        }

        public async Task<bool> UpdateCrmAddin(CrmAddinType type)
        {
            var res = await VersionCheckerService.Default.CheckCrmAddinVersion(_session.CreateCrmVersionCheckInfo(), type);
            // Returns false without applying anything when the add-in needs no action; otherwise
            // it returns ApplyVersion's result.
            if (res.UpdateAction == VersionUpdateAction.None)
                return false;
            return await VersionCheckerService.Default.ApplyVersion(res);
        }

        public event System.EventHandler LastVersionChanged;

        public void InstallLastVersion()
        {
            Platform.Current.InstallUpdates(LastVersion);
        }

        /// <summary>
        /// Both are seconds; LongInterval is 24*60*60 = 86400, one day.
        /// </summary>
        private const int ShortInterval = 15;
        private const int LongInterval = 24*60*60;
        public ProductUpdateManager(UcSession session)
        {
            _session = session;

            _task = RunningTask.Start(async (token) =>
            {
                var nextCheck = DateTime.Now.AddSeconds(ShortInterval);
                // A failing check is logged as a warning and does not end the loop. The one-second
                // delay runs on every pass, so cancellation is noticed within about a second.
                while (!token.IsCancellationRequested)
                {
                    bool checkPerformed = false;
                    try
                    {

                        if (DateTime.Now > nextCheck)
                        {
                            checkPerformed = true;
                            await CheckNewVersion();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"Update check returned exception: {ex.Message}");
                    }
                    finally
                    {
                        if (checkPerformed)
                            nextCheck = DateTime.Now.AddSeconds(ProductCode.IsNullOrEmpty() ? ShortInterval : LongInterval);
                        await Task.Delay(1000);
                    }
                }
            });
        }

        private async Task CheckNewVersion()
        {
            Logger.Trace();
            // Both gates return before the service is contacted, leaving LastVersion as it was.
            if (!IXRIRIX.Common.Branding.Branding.General.UpdateSoftwareEnabled.Value)
            {
                Logger.Info("Software update is disabled by branding, leaving.");
                return;
            }

            if (ProductCode.IsNullOrEmpty())
            {
                Logger.Info("Empty product code, nothing to update, leaving.");
                return;
            }

            LastVersion = await VersionCheckerService.Default.CheckNewVersion(new VersionCheckInfo
            {
                ProductCode = ProductCode,
                ProductId = "Venus",
                Version = UcEnvironment.Version
            });
            if (LastVersion.UpdateAction == VersionUpdateAction.None)
            {
                Logger.Info("Update action is None, leaving.");
                return;
            }
            // Skips a version the user turned down earlier, so it is not applied again.
            if (LastVersion.NewVersion == IgnoredVersion)
            {
                Logger.Info("New version is the same as the ignored one, leaving.");
                return;
            }
            var res = await VersionCheckerService.Default.ApplyVersion(LastVersion);
            // Only an optional update that ApplyVersion did not apply is recorded as ignored; a
            // mandatory one is tried again at the next check.
            if (!res && LastVersion.UpdateAction == VersionUpdateAction.Optional)
                IgnoredVersion        = LastVersion.NewVersion;
        }

        public void Dispose()
        {
            _task?.Cancel();
            _task?.Dispose();
        }
    }
    
}
