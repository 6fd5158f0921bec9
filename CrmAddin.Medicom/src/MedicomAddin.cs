/*
 * Supplies one concrete add-in on top of MedicomAddinBase, which does all the call handling. It
 * adds only its description and two branding lookups: one for the certificate password and one for
 * the certificate download address. The description also names the folder and file where the base
 * class keeps the certificate.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Medicom
{
    [CrmAddinDescription(Author = "RB", Description = "Medicom", WithEvents = true)]
    public sealed class MedicomAddin : MedicomAddinBase
    {
        private const string AddinDescription = "Medicom";
        /// <summary>
        /// Read from branding on every access. The base class reads it when checking the
        /// certificate and passes it once to MedicomApi during Load.
        /// </summary>
        internal override string certificatePassword =>
        Branding.Current.TryGetStringOrDefault("CrmMedicomCertPassString", "");
        internal override string pfxUrl => Branding.Current.TryGetStringOrDefault("CrmMedicomCertUrlString", "");

        public override string Description => AddinDescription;

        public MedicomAddin(string id, IAddinHost host) : base(id, host)
        {
        }
    }
}
