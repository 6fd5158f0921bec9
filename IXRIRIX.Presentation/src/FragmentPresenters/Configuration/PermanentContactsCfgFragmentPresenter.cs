/*
 * Lets the user pick the addin used for permanent contacts, which is stored under one
 * configuration key. On attach it lists every permanent addin from the CRM addin manager plus a
 * trailing entry built with "#None" and "(none)". LoadFrom and SaveTo translate between "#None"
 * and the empty string stored in the configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    using IXRIRIX.Common;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Domain;

    public class PermanentContactsCfgFragmentPresenter : FragmentPresenter<IPemanentContactsCfgFragment>, ICfgFragmentPresenter
    {
        private readonly ICrmAddinManager _crmAddinManager;

        private CrmAddinInfoViewModel[] _addins;

        public PermanentContactsCfgFragmentPresenter(ICrmAddinManager crmAddinManager, IViewPresenter parent) : base(parent)
        {
            _crmAddinManager = crmAddinManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            var addins = new List<CrmAddinInfoViewModel>();
            addins.AddRange(_crmAddinManager.PermanentAddins.Select(s => new CrmAddinInfoViewModel(s, null, null, true))
                                            .ToList());
            // The sentinel goes last, so when there is at least one permanent addin it is never
            // the default that LoadFrom picks.
            addins.Add(new CrmAddinInfoViewModel(null, "#None", "(none)", true));
            // _addins and the fragment's PermanentAddins are separate arrays with the same items.
            // LoadFrom reads _addins, so an attach must run before it.
            _addins = addins.ToArray();

            Fragment.PermanentAddins = addins.ToArray();
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            var permanentAddinId = cfg.Items.GetValueOrDefault("ConfigurationItems.PermanentContactsAddinTypeId");
            // An empty stored value maps to "#None". A null value, meaning the key is absent,
            // picks the first entry, which is the sentinel only when there are no permanent
            // addins. Any other value is used as it is.
            Fragment.PermanentAddinId =
                permanentAddinId == string.Empty ? "#None" : permanentAddinId ?? _addins.First().Id;
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            var permanentAddinId = Fragment.PermanentAddinId;
            // With no selection the key is left untouched. "#None" is written as an empty string,
            // which LoadFrom turns back into "#None".
            if (permanentAddinId != null)
            {
                cfg.Items["ConfigurationItems.PermanentContactsAddinTypeId"] =
                    permanentAddinId.Equals("#None") ? string.Empty : permanentAddinId;
            }

            return Task.CompletedTask;
        }
    }
}
