/*
 * Combines several brandings into one lookup: a fixed set of static brandings given at
 * construction and a stack of dynamic brandings pushed and popped at run time. Lookups search
 * dynamic brandings from the most recently pushed down, then static ones in their given order, so
 * a pushed layer overrides everything beneath it. A combined checksum is cached and reset on every
 * push, pop, clear and Load.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using System.Linq;
using System.Text;
using IXRIRIX.Common.Logging;
using System.Diagnostics;

namespace IXRIRIX.Common.Branding
{
    public class BrandingHub : IBranding
    {
        /// <summary>
        /// Copied to an array once, so the static set can't change after construction.
        /// </summary>
        private readonly IBranding[] _staticBrandings;

        public BrandingHub(IEnumerable<IBranding> brandings)
        {
            _staticBrandings = brandings.ToArray();
        }

        /// <summary>
        /// به هیچ عنوان از این متد در خود سورس استفاده نکنید.
        /// این متد صرفاً خارج از سورس کاربرد دارد و نه داخل آن
        /// </summary>
        public void ClearDynamicBranding()
        {
            _dynamicBrandings.Clear();
            _checksum = null;
        }

        public bool PopDynamicBranding(out IBranding b)
        {
            var ret = _dynamicBrandings.TryPop(out b);
            _checksum = null;

            return ret;
        }

        public void PushDynamicBranding(IBranding b)
        {
            _dynamicBrandings.Push(b);
            _checksum = null;
        }

        /// <summary>
        /// ConcurrentStack enumerates from the top, which puts the most recently pushed branding
        /// first in both lookups and the checksum.
        /// </summary>
        readonly ConcurrentStack<IBranding> _dynamicBrandings = new ConcurrentStack<IBranding>();
        private string _checksum;

        /// <summary>
        /// Computed lazily and cached until one of the mutating methods sets the field back to
        /// null.
        /// </summary>
        public string Checksum
        {
            get
            {
                if (_checksum == null)
                {
                    _checksum = CalcChecksum();
                }

                return _checksum;
            }
        }

        public void Load()
        {
            var watch = Stopwatch.StartNew();
            Logger.Trace("[BENCHMARK BRANDING]");
            // Static brandings load in parallel, so their Load implementations must tolerate
            // running concurrently.
            Parallel.ForEach(_staticBrandings, b => b.Load());
            _checksum = null;
            var tmp = $"[BENCHMARK BRANDING ({watch.ElapsedMilliseconds})]";
            Logger.Trace(tmp);
        }

        /// <summary>
        /// Concatenates each member's checksum, dynamic first, and hashes the result, so adding,
        /// removing or reordering a layer changes the text that is hashed.
        /// </summary>
        private string CalcChecksum()
        {
            var s = new StringBuilder();

            foreach (var tmp in _dynamicBrandings)
            {
                s.Append(tmp.Checksum);
            }

            foreach (var tmp in _staticBrandings)
            {
                s.Append(tmp.Checksum);
            }

            return s.ToString().Sha1();
        }

        public virtual bool TryGet(string name, out object value)
        {
            foreach (var tmp in _dynamicBrandings)
            {
                if (tmp.TryGet(name, out value))
                    return true;
            }

            foreach (var tmp in _staticBrandings)
            {
                if (tmp.TryGet(name, out value))
                    return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Follows the same dynamic-then-static search as TryGet but only reports presence.
        /// </summary>
        public virtual bool Has(string name)
        {
            return _dynamicBrandings.Any(a => a.Has(name))
                   || _staticBrandings.Any(b => b.Has(name));
        }
    }
}
