using System;
using System.Diagnostics;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddins.Telleren
{
    // Loads and unloads the add-in under test and tells whoever listens, with the time it took.
    internal class AddinLoader
    {
        public event EventHandler<TimeSpan> AddinLoaded;

        public event EventHandler<TimeSpan> AddinUnloaded;

        public async Task Load(ICrmAddin addin, IKeyValueStorage storage)
        {
            var timer = Stopwatch.StartNew();
            await addin.Load(storage).ConfigureAwait(true);
            AddinLoaded?.Invoke(addin, timer.Elapsed);
        }

        public async Task Unload(ICrmAddin addin)
        {
            var timer = Stopwatch.StartNew();
            await addin.Unload().ConfigureAwait(true);
            AddinUnloaded?.Invoke(addin, timer.Elapsed);
        }
    }
}
