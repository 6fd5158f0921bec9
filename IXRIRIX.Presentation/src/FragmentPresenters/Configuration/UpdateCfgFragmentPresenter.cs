/*
 * Drives the product update page: it shows the update manager's latest version, downloads it with
 * progress and installs it. On attach it subscribes to the manager's LastVersionChanged event and
 * the fragment's Download and Install events, then seeds UpdateState at once. Detach removes the
 * same handlers. Both handlers run the manager calls on a thread-pool task and report back through
 * OnFragment and the event args' Completed callback.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class UpdateCfgFragmentPresenter : FragmentPresenter<IUpdateCfgFragment>
    {
        private readonly IProductUpdateManager _productUpdateManager;

        public UpdateCfgFragmentPresenter(IViewPresenter parent, IProductUpdateManager productUpdateManager) : base(parent)
        {
            _productUpdateManager = productUpdateManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            _productUpdateManager.LastVersionChanged += ProductUpdateManagerOnLastVersionChanged;
            Fragment.Download += FragmentOnDownload;
            Fragment.Install += FragmentOnInstall;
            // Seeds the view right away instead of waiting for the next LastVersionChanged.
            OnVersionChanged(Fragment);
        }

        private async void FragmentOnInstall(object sender, AsyncEventArgs e)
        {
            Exception ex = null;
            var reenableInstall = false;
            try
            {
                // The Starting callback can veto the action. Returning at this point still runs
                // the finally block, which leaves install as it was.
                if (!await e.InvokeStarting())
                {
                    return;
                }
                // A second install request while one is running finds CanInstall false and returns
                // with reenableInstall still false. Its finally block therefore does not turn
                // CanInstall back on under the running install.
                if (!Fragment.UpdateState.CanInstall)
                {
                    return;
                }
                Fragment.UpdateState.CanInstall = false;
                reenableInstall = true;
                // ConfigureAwait(false) means the code after this await may resume on a pool
                // thread. The finally work is wrapped in OnFragment.
                await Task.Run(() => _productUpdateManager.InstallLastVersion()).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                // This runs on every path, including an early return, and sets CanInstall back to
                // true only if this call disabled it.
                OnFragment(f =>
                {
                    if (reenableInstall)
                    {
                        f.UpdateState.CanInstall = true;
                    }
                    e.InvokeCompleted(ex);
                });
            }
        }

        private async void FragmentOnDownload(object sender, DownloadAsyncEventArgs e)
        {
            Exception ex = null;
            try
            {
                if (!await e.InvokeStarting())
                {
                    return;
                }
                // Resets progress and blocks both actions for the length of the download.
                Fragment.UpdateState.DownloadProgress = 0;
                Fragment.UpdateState.CanDownload = false;
                Fragment.UpdateState.CanInstall = false;
                // Each progress value from the manager's callback is pushed into DownloadProgress
                // through OnFragment.
                await Task.Run(() => 
                        _productUpdateManager.DownloadLastVersion(e.CancellationToken, d => OnFragment(f => f.UpdateState.DownloadProgress = d)))
                        .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                OnFragment(f =>
                {
                    // Success gives CanInstall true and CanDownload false. Cancellation gives
                    // CanDownload true and CanInstall false. Any other error leaves both false.
                    // Progress ends at 100 in every case, and the same holds after a veto from
                    // Starting, where ex is null.
                    f.UpdateState.CanDownload = ex is OperationCanceledException;
                    f.UpdateState.CanInstall = ex == null;
                    f.UpdateState.DownloadProgress = 100;
                    e.InvokeCompleted(ex);
                });
            }
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            // Unsubscribes the same three handlers that attach added, so a detached fragment gets
            // no further updates.
            Fragment.Download -= FragmentOnDownload;
            Fragment.Install -= FragmentOnInstall;
            _productUpdateManager.LastVersionChanged -= ProductUpdateManagerOnLastVersionChanged;
        }

        private void ProductUpdateManagerOnLastVersionChanged(object sender, System.EventArgs e)
        {
            OnFragment(OnVersionChanged);
        }
        
        private void OnVersionChanged(IUpdateCfgFragment f)
        {
            // Builds a fresh UpdateViewModel from LastVersion, replacing the previous state object
            // and its flags.
            f.UpdateState = new UpdateViewModel(_productUpdateManager.LastVersion);
        }
    }
}
