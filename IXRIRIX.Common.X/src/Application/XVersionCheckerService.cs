/*
 * Applies an update by showing a modal update window and wiring its Download, CancelDownload and
 * Install events. Download fetches the installer on a background task and sends progress back
 * through UiContext. CancelDownload cancels the current fetch through a token source that it
 * shares with the Download handler. Install calls the platform installer. Each handler reports
 * completion back to the window with an exception, or null on success. The window's Result, read
 * after it closes, becomes the task's result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.Application
{
    public class XVersionCheckerService : BaseDefaultVersionCheckerService
    {
        public override Task<bool> ApplyVersion(VersionResult version)
        {
            // Runs through UiContext.ExecuteUiNonblockingAsync, so the window is created and shown
            // on the UI context, and the returned task completes when the modal window closes.
            Task<bool> DoUpdate()
            {
                using (var window = new PUNWindow(version))
                {
                    EventHandler install = null;
                    install = (sender, args) =>
                    {
                        var uiWindow = (PUNWindow)sender;
                        Exception exception = null;
                        // The exception is captured rather than rethrown so that InstallFinished
                        // in the finally block is always reached, with null meaning success.
                        try
                        {
                            Platform.Platform.Current.InstallUpdates(version);
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        finally
                        {
                            uiWindow.InstallFinished(exception);
                        }
                    };

                    var fileName = GetInstallerFileName(version);

                    window.Install += install;
                    // Shared by the Download and CancelDownload handlers. It stays null until the
                    // first download starts, so a cancel before then does nothing because of the
                    // null-conditional call.
                    CancellationTokenSource downloadCt = null;
                    window.CancelDownload += (sender, args) =>
                    {
                        downloadCt?.Cancel();
                    };
                    window.Download += async (sender, args) =>
                    {
                        var zender = (PUNWindow)sender;
                        Exception ex = null;
                        // Each Download event creates a new source, so a later cancel only affects
                        // the most recent download.
                        downloadCt = new CancellationTokenSource();
                        try
                        {
                            zender.SetDownloadState("downloading");
                            // The progress callback runs off the UI thread, so SetProgress is
                            // marshalled through UiContext.Execute. The progress value is
                            // truncated to an int, for example 42.7 becomes 42.
                            await Task.Run(() => base.DownloadWithProgress(fileName, version, downloadCt.Token, progress =>
                            {
                                UiContext.Execute(() => { zender.SetProgress((int)progress); });
                            }), downloadCt?.Token ?? CancellationToken.None);
                            // Reached only when the download succeeds, so this two-second wait
                            // delays the success report and is skipped on error or cancel.
                            await Task.Delay(2000);
                        }
                        catch (Exception e)
                        {
                            ex = e;
                        }
                        finally
                        {
                            UiContext.Execute(() =>
                            {
                                // Cancellation is checked before the error, so a cancel that
                                // surfaces as an exception is reported as "Operation canceled"
                                // rather than as a download error.
                                var canceled = downloadCt?.IsCancellationRequested == true;
                                var error = ex != null;
                                if (canceled)
                                {
                                    zender.DownloadFinished(new UserFriendlyException("Operation canceled"));
                                }
                                else if (error)
                                {
                                    zender.DownloadFinished(new UserFriendlyException(
                                        "There was an error downloading the upgrade", ex));
                                }
                                else
                                {
                                    zender.DownloadFinished(null);
                                }
                            });
                        }
                    };
                    window.WaitForLoaded();
                    window.ShowModal();


                    // Result is read after ShowModal returns but before the using block disposes
                    // the window.
                    return Task.FromResult(window.Result);
                }
            }

            return UiContext.ExecuteUiNonblockingAsync(DoUpdate);
        }
    }
}
