/*
 * Branding hub that tries each key with a fixed prefix first and falls back to the bare key, so
 * with prefix ios. a lookup of Color checks ios.Color, then Color.
 */
using System.Collections.Generic;

namespace IXRIRIX.Common.Branding
{
    public class PrefixedBrandingHub : BrandingHub
    {
        public string Prefix { get; }

        public PrefixedBrandingHub(string prefix, IEnumerable<IBranding> brandings) : base(brandings)
        {
            Prefix = prefix;
        }

        public override bool Has(string name)
        {
            return base.Has(Prefix + name) || base.Has(name);
        }

        public override bool TryGet(string name, out object value)
        {
            var ret = base.TryGet(Prefix + name, out value);
            if (!ret)
                ret = base.TryGet(name ?? "", out value);

            return ret;
        }
    }
}
