/*
 * Fills a read-only configuration page with the session's active policies when the fragment
 * attaches. Each active policy adds its feature's description, or its ToString text when there is
 * no description, cast to TranslatedString and joined with ", ". LoadFrom and SaveTo complete at
 * once and leave the configuration alone.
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

    public class PoliciesInfoCfgFragmentPresenter : FragmentPresenter<IPoliciesInfoCfgFragment>, ICfgFragmentPresenter
    {
        private readonly UcSession _session;

        public PoliciesInfoCfgFragmentPresenter(UcSession session, IViewPresenter parent) : base(parent)
        {
            _session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            // Inactive policies are dropped before projecting. For example, two active policies
            // with features X and Y and no descriptions give "X, Y".
            Fragment.PolicyDetails = string.Join(", ", _session.Policies.ToEnumerableWithNullCheck()
                                                               .Where(w => w.IsActive)
                                                               .Select(s => s.PolicyFeature)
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
