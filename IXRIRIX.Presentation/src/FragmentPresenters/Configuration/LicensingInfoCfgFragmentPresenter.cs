/*
 * Fills a read-only configuration page with the session's licensing data when the fragment
 * attaches. LicensePacks becomes a comma-separated list of the names of licences whose Value is
 * above zero. LicenseDetails becomes a comma-separated list of feature descriptions. LoadFrom and
 * SaveTo finish at once without touching the configuration, so nothing on this page is stored.
 */
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Services;

using System.Threading.Tasks;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    using IXRIRIX.Common;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Domain;

    public class LicensingInfoCfgFragmentPresenter : FragmentPresenter<ILicensingInfoCfgFragment>, ICfgFragmentPresenter
    {
        private readonly UcSession _session;

        public LicensingInfoCfgFragmentPresenter(UcSession session, IViewPresenter parent) : base(parent)
        {
            _session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            // For example, licences A with Value 2, B with 0 and C with 1 give "A, C".
            Fragment.LicensePacks = string.Join(", ", _session.Licences.ToEnumerableWithNullCheck()
                                                              .Where(w => w.Value > 0)
                                                              .Select(s => s.Name));
            // A feature whose GetDescription returns null falls back to its ToString text. Each
            // part is cast to TranslatedString before joining.
            Fragment.LicenseDetails = string.Join(", ", _session.LicenseFeatures.ToEnumerableWithNullCheck()
                                                                .Select(s => (TranslatedString)(s.GetDescription() ?? s.ToString())));
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            return Task.CompletedTask;
        }
    }
}
