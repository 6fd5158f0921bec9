/*
 * Runs one RunningTask per injected extensibility for each logged-in session. On every LoggedIn
 * event, and at construction if the session is already logged in, all current tasks are cancelled
 * and awaited before a fresh set is started. Dispose starts the same stop in the background
 * without waiting for it.
 */
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.EventArgs;

namespace IXRIRIX.Domain.Managers
{
    public class ExtensibilityManager : IExtensibilityManager
    {
        private readonly UcSession _session;
        private readonly System.Collections.Generic.List<RunningTask> _tasks = new System.Collections.Generic.List<RunningTask>();
        private readonly IExtensibility[] _extensibilities;

        public ExtensibilityManager(UcSession session, System.Collections.Generic.IEnumerable<IExtensibility> extensibilities)
        {
            _session = session;
            // Copied to an array so the source sequence is enumerated once, and every restart uses
            // the same instances.
            _extensibilities = extensibilities.ToArray();

            _session.LoggedIn += SessionOnLoggedIn;

            if (_session.IsLoggedIn)
                Task.Run(HandleSessionLogged);
        }

        private async void SessionOnLoggedIn(object sender, LoggedEventArgs e)
        {
            await HandleSessionLogged();
        }

        private async Task HandleSessionLogged()
        {
            Logger.Trace();

            // Stopping before starting keeps a repeated login from leaving two sets of tasks
            // running.
            await StopExtensibilities();
            await StartExtensibilities();
        }

        private Task StartExtensibilities()
        {
            Logger.Trace();

            _tasks.Clear();

            _tasks.AddRange(_extensibilities.Select(s => RunningTask.Start(s.Run)));

            return Task.CompletedTask;
        }

        private async Task StopExtensibilities()
        {
            Logger.Trace();

            // Every task is cancelled and awaited together; the list is cleared only after all of
            // them finish.
            await Task.WhenAll(_tasks.Select(s => TaskUtils.WaitSilent(()=> s.CancelAndWait())));

            _tasks.Clear();
        }

        public void Dispose()
        {
            // Dispose returns before the tasks have stopped.
            Task.Run(StopExtensibilities);
        }
    }
}
