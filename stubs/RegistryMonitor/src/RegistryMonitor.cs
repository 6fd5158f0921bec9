// Stand-in for RegistryMonitor (a watcher over advapi32 RegNotifyChangeKeyValue): Mono's registry has no change
// notification, so the key's values are compared every 200 ms and RegChanged is raised when they differ.
using System;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace CrmAddin.Merlin
{
    public class RegistryMonitor
    {
        private readonly string _keyPath;
        private Timer _timer;
        private string _last;

        public RegistryMonitor(string keyPath)
        {
            _keyPath = keyPath;
        }

        public event EventHandler RegChanged;

        public void Start()
        {
            _last = Snapshot();
            _timer = new Timer(_ => Poll(), null, 200, 200);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Poll()
        {
            var now = Snapshot();
            if (now == _last)
                return;
            _last = now;
            RegChanged?.Invoke(this, EventArgs.Empty);
        }

        private string Snapshot()
        {
            var split = _keyPath.IndexOf('\\');
            var hive = _keyPath.Substring(0, split) == "HKEY_LOCAL_MACHINE" ? Registry.LocalMachine : Registry.CurrentUser;
            using (var key = hive.OpenSubKey(_keyPath.Substring(split + 1)))
            {
                return key == null ? "" : string.Join("\n", key.GetValueNames().OrderBy(n => n).Select(n => n + "=" + key.GetValue(n)));
            }
        }
    }
}
