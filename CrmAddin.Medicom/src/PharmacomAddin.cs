/*
 * Supplies a second concrete add-in over MedicomAddinBase, which does all the call handling. Like
 * MedicomAddin it gives only a description and two branding lookups, but with its own keys. Its
 * description also names a separate certificate folder and file.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Medicom
{
    [CrmAddinDescription(Author = "RB", Description = "Pharmacom", WithEvents = true)]
    public sealed class PharmacomAddin : MedicomAddinBase
    {
        private const string AddinDescription = "Pharmacom";
        internal override string certificatePassword =>
        Branding.Current.TryGetStringOrDefault("CrmPharmacomCertPassString", "");
        internal override string pfxUrl => Branding.Current.TryGetStringOrDefault("CrmPharmacomCertUrlString", "");

        public override string Description => AddinDescription;

        public PharmacomAddin(string id, IAddinHost host) : base(id, host)
        {
        }
    }
}
