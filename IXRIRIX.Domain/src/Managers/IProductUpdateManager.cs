/*
 * Tracks the latest version, downloads it with cancellation and progress callback, installs it,
 * and updates CRM add-ins by type, returning a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.CrmAddin;

namespace IXRIRIX.Domain.Managers
{
    public interface IProductUpdateManager
    {
        VersionResult LastVersion { get; }

        Task DownloadLastVersion(CancellationToken ct, Action<double> progress);
        Task<bool> UpdateCrmAddin(CrmAddinType type);

        event EventHandler LastVersionChanged;

        void InstallLastVersion();
    }
}
