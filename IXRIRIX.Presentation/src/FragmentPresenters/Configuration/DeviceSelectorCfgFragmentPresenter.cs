/*
 * Lists the dialing endpoints a user can enable, rename and pick as preferred, and writes those
 * choices into a configuration blob. LoadFrom rebuilds the sorted _endpoints collection from the
 * device hub, applies the blob's disabled ids and custom names, and can add a synthetic Teams
 * entry. SaveTo walks that same collection, so it relies on LoadFrom having run first. Every
 * endpoint view model is activated with this presenter as owner, and is deactivated before it is
 * removed or when the fragment detaches.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class DeviceSelectorCfgFragmentPresenter : FragmentPresenter<IDeviceSelectorCfgFragment>, ICfgFragmentPresenter, ViewModelWithLifecycle.IOwner
    {
        private readonly IDeviceHubManager _deviceHubManager;
        private readonly SortedObservableCollectionEx<DialingEndpointViewModel> _endpoints = new SortedObservableCollectionEx<DialingEndpointViewModel>(nameof(DialingEndpointViewModel.Ordinal), ListSortDirection.Ascending);

        public DeviceSelectorCfgFragmentPresenter(IDeviceHubManager deviceHubManager, IViewPresenter parent)
            :
            base(parent)
        {
            _deviceHubManager = deviceHubManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            _endpoints.ForEach(f => f.Deactivate(this));
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            var endpoints = _deviceHubManager.GetAvailableEndpoints(out var none);
            var disabled = cfg.DisabledEndpoints.ToSet();
            var names = cfg.EndpointsNames;
            // Both flags are read from the fragment before the rebuild. Endpoints with
            // IsXsiNoneSet are kept only when WithXsiNoneSet is on, and the synthetic Teams entry
            // is added only when WithArtificialTeams is on.
            var withArtificialTeams = Fragment.WithArtificialTeams;
            var withXsiNoneSet = Fragment.WithXsiNoneSet;

            // The old view models are deactivated before the clear, so none of the dropped items
            // stays activated with this owner.
            _endpoints.ForEach(f => f.Deactivate(this));
            _endpoints.Clear();
            // Each endpoint starts enabled unless its UniqueId is in the disabled set. It shows
            // the custom name stored for that id, or its own Name when there is none.
            _endpoints.AddRange(endpoints
                .Where(w => withXsiNoneSet || !w.IsXsiNoneSet)
                .Select(s => new DialingEndpointViewModel(s)
                {
                    Enabled = !disabled.Contains(s.UniqueId),
                    Name = names.GetValueOrDefault(s.UniqueId, s.Name)
                }.ActivateInline(this)));

            if (withArtificialTeams)
            {
                // The synthetic entry's enabled state is keyed by a fixed marker id in the same
                // disabled set, and that one value is passed for both constructor arguments.
                var enabled = !disabled.Contains("#Artificial_Teams_For_Wizard");
                _endpoints.Add(DialingEndpointViewModel.CreateArtificialTeamsForWizard(enabled, enabled).ActivateInline(this));
            }

            base.Fragment.Endpoints = _endpoints;

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            // The disabled list is rebuilt from scratch, so an endpoint that was re-enabled simply
            // stops appearing in it.
            cfg.DisabledEndpoints.Clear();

            // Entries with no DialingEndpoint are left out of the disabled and name handling. This
            // includes the entry the Teams block below finds by its DeviceClass.
            var endpoints = _endpoints.Where(w => w.DialingEndpoint != null).ToArray();
            foreach (var e in endpoints)
            {
                if (e.Enabled == false)
                    cfg.DisabledEndpoints.Add(e.Id);

                // Names are written only for edited entries. A name equal to its original is
                // removed from EndpointsNames, so the next LoadFrom falls back to the endpoint's
                // own name; any other name is stored. ResetDirty stops a second save from writing
                // the same name again.
                if (e.IsDirty)
                {
                    var equals = string.Equals(e.TranslatedName, e.TranslatedOriginalName);
                    if (equals)
                        cfg.EndpointsNames.Remove(e.Id);
                    else
                        cfg.EndpointsNames[e.Id] = e.TranslatedName;

                    e.ResetDirty();
                }
            }

            // When the synthetic Teams entry is the preferred one, both preferred ids get a fixed
            // value instead of a real endpoint id and device id.
            if (Fragment.PreferredEndpointId == "#Artificial_Teams_For_Wizard")
            {
                cfg.Items["ConfigurationItems.PreferredDialingEndpointId"] = "Graph";
                cfg.Items["ConfigurationItems.PreferredDeviceId"] = "Graph";
            }
            else
            {
                // The preferred endpoint is looked up only among entries with a DialingEndpoint.
                // If nothing matches, both preferred items keep whatever values they already had.
                var preferred = endpoints.FirstOrDefault(f => f.Id == Fragment.PreferredEndpointId);
                if (preferred != null)
                {
                    cfg.Items["ConfigurationItems.PreferredDialingEndpointId"] = preferred.DialingEndpoint.Id;
                    cfg.Items["ConfigurationItems.PreferredDeviceId"] = preferred.DialingEndpoint.DeviceId;
                }
            }

            if (Fragment.WithArtificialTeams)
            {
                // The Teams entry's single Enabled flag drives all three Graph options. The addin
                // blob is replaced as a whole, with the addin itself always marked enabled.
                var teams = _endpoints.FirstOrDefault(f => f.DialingEndpoint == null && f.DeviceClass == DeviceClass.ArtificalGraphEndpoint);
                if (teams != null)
                {
                    cfg.Addins["GraphAddin"] = new ConfigurationBlob.AddinBlob
                    {
                        Enabled = true,
                        Configuration = new Common.Addin.Graph.Configuration
                        {
                            AllowCalls = teams.Enabled,
                            FetchAvailability = teams.Enabled,
                            PublishOnACall = teams.Enabled
                        }.Save(),
                    };
                }
            }

            return Task.CompletedTask;
        }
    }
}
