/*
 * Runs the dialog that adds a CRM addin to the configuration being edited. On attach it subscribes
 * to the addin manager and to the fragment's Added and Unlock events, and builds the addin list.
 * The list is built from the manager's addins to show plus the unrecognized addins, which are
 * fetched on the thread pool, and is then handed to the fragment inside OnFragment. Unlock passes
 * a code to the manager and then rebuilds the list, preselecting the first addin it unlocked.
 * Added checks the limit and the license, and then either updates an unrecognized addin or writes
 * a new addin entry into the blob kept by LoadFrom, so LoadFrom must run before an add is
 * confirmed.
 */
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Threading;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.FragmentPresenters.Configuration;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AddNewCrmAddinCfgFragmentPresenter : FragmentPresenter<IAddNewCrmAddinCfgFragment>, ViewModelWithLifecycle.IOwner, ICfgFragmentPresenter
    {
        private readonly ICrmAddinManager _crmAddinManager;
        private readonly IProductUpdateManager _productUpdateManager;
        private readonly UcSession _session;
        private readonly IEventBusService _eventBusService;

        /// <summary>
        /// The configuration given to LoadFrom; new addins go straight into its CrmAddins, which is
        /// why SaveTo has nothing to write.
        /// </summary>
        private ConfigurationBlob _blob;

        /// <summary>
        /// Starts empty so that the Deactivate passes in ReloadAddins and OnDetachFragment do
        /// nothing before the first load.
        /// </summary>
        private CrmAddinInfoViewModel[] _availableAddins = new CrmAddinInfoViewModel[0];

        public AddNewCrmAddinCfgFragmentPresenter(ICrmAddinManager crmAddinManager, IProductUpdateManager productUpdateManager, UcSession session, IEventBusService eventBusService, IViewPresenter parent) :
           base(parent)
        {
            _crmAddinManager = crmAddinManager;
            _productUpdateManager = productUpdateManager;
            _session = session;
            _eventBusService = eventBusService;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            // Keeps the list in step with the manager; the handler is removed in OnDetachFragment.
            _crmAddinManager.AvailableAddinsChanged += CrmAddinManagerOnAvailableAddinsChanged;

            ReloadAddins();

            Fragment.Added += FragmentOnAdded;
            Fragment.Unlock += FragmentOnUnlock;
        }

        /// <summary>
        /// sel is an addin to preselect once the list is rebuilt; it is matched with == against
        /// each view model's Info, and nothing is selected if it is absent.
        /// </summary>
        private void ReloadAddins(CrmAddinInfo sel = null)
        {
            // The continuation reads c.Result, so a failed fetch surfaces there as an exception
            // rather than as an empty list.
            Task.Run(() => _crmAddinManager.GetUnrecognizedAddins()).ContinueWith(c =>
            {
                OnFragment(fr =>
                {
                    // The previous view models are released before the array is replaced.
                    _availableAddins.ForEach(f => f.Deactivate(this));

                    // Owned type ids are compared case-insensitively.
                    var ownedAddins = _crmAddinManager.OwnedAddins.Select(s => s.Type.AddinTypeId).ToSet(StringComparer.OrdinalIgnoreCase);
                    var addins = _crmAddinManager.AvailableAddinsToShow.ToList();

                    // Adding the unrecognized addins
                    addins.AddRange(c.Result);

                    // Recognized, non-legacy addins sort first (key 0), and legacy or unrecognized
                    // ones after (key 1); each group is then ordered by description, so a legacy
                    // "Alpha" follows a current "Zeta". Unrecognized addins count as owned.
                    var lst = addins
                        .OrderBy(o => (o.Type.IsLegacy || o.Type.IsUnrecognized) ? 1 : 0)
                        .ThenBy(o => o.GetDescription())
                        .Select(s => new CrmAddinInfoViewModel(s, null, null, ownedAddins.Contains(s.Type.AddinTypeId) || s.Type.IsUnrecognized))
                        .ToList();

                    // The "other application" entry has no info and a fixed id, and it is appended
                    // after sorting, so it is always last.
                    if (_session.CheckFeature(ControlledFeature.ShowOtherApplicationInAddNewCrmDialog))
                        lst.Add(new CrmAddinInfoViewModel(null, "#OtherApplication", (string)(TranslatedString)"(Other application...)", true));

                    _availableAddins = lst.ToArray();

                    fr.AvailableAddins = _availableAddins;

                    if (sel != null)
                    {
                        var v = _availableAddins.FirstOrDefault(f => sel == f.Info);
                        if (v != null)
                            fr.SelectedAddinId = v.Id;
                    }
                });
            });
        }

        private void CrmAddinManagerOnAvailableAddinsChanged(object sender, System.EventArgs e)
        {
            ReloadAddins();
        }

        /// <summary>
        /// This is an async void handler: every exception is caught and passed to InvokeCompleted.
        /// If InvokeStarting returns false, nothing is unlocked and the completion carries a null
        /// exception.
        /// </summary>
        private async void FragmentOnUnlock(object sender, UnlockAddinAsyncEventArgs e)
        {
            string code = e.UnlockCode;

            Exception ex = null;
            CrmAddinInfo[] unlocked = null;
            try
            {
                // Because of ConfigureAwait(false), the code after this await may resume off the
                // caller's context, so the completion work goes through OnFragment.
                if (await e.InvokeStarting().ConfigureAwait(false))
                {
                    unlocked = await Task.Run(() => _crmAddinManager.Unlock(code)).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                OnFragment(fr =>
                {
                    e.InvokeCompleted(ex);
                    // The list is rebuilt only when at least one addin was unlocked, and only the
                    // first of them is preselected.
                    var sel = unlocked?.FirstOrDefault();
                    if (sel != null)
                    {
                        ReloadAddins(sel);
                    }
                });
            }
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            _crmAddinManager.AvailableAddinsChanged -= CrmAddinManagerOnAvailableAddinsChanged;

            // The view models are deactivated but the array is kept; the next ReloadAddins
            // replaces it.
            _availableAddins.ForEach(f => f.Deactivate(this));

            Fragment.Added -= FragmentOnAdded;
            Fragment.Unlock -= FragmentOnUnlock;
        }

        /// <summary>
        /// An empty AddinId completes with res false and no exception. An id missing from the list
        /// makes First throw, and that exception is reported through InvokeCompleted.
        /// </summary>
        private async void FragmentOnAdded(object sender, AddNewAddinAsyncEventArgs e)
        {
            Exception ex = null;
            CrmAddinModel addin = null;
            bool res = false;
            bool isUnrecognized = false;
            try
            {
                var selId = e.AddinId;
                if (!string.IsNullOrEmpty(selId))
                {
                    var sel = _availableAddins.First(v => v.Id == selId);

                    if (await e.InvokeStarting().ConfigureAwait(false))
                    {
                        // Example: with MaxCrmAddins 5, four configured addins pass (5 > 5 is
                        // false), but five are rejected (6 > 5).
                        if (_blob.CrmAddins.Count + 1 > _session.MaxCrmAddins)
                            throw new UserFriendlyException("Maximum permitted CRM addins exceeded");

                        if (!sel.IsOwned)
                            throw new UserFriendlyException("Your current license does not support this integration");

                        // An unrecognized addin gets no blob entry. The product update result
                        // becomes res, and a success later triggers the restart message.
                        if (sel.Info.Type.IsUnrecognized)
                        {
                            isUnrecognized = true;
                            var res2 = await _productUpdateManager.UpdateCrmAddin(sel.Info.Type);
                            res = res2;
                        }
                        else
                        {
                            // New addins start enabled and uncached, with hourly caching. Priority
                            // is the current Unix time in seconds, so an addin added later gets a
                            // larger value.
                            var blob = new ConfigurationBlob.CrmAddinBlob(sel.Info.Type.AddinTypeId)
                            {
                                Name = sel.Info.GetDescription(),
                                Cached = false,
                                Enabled = true,
                                Priority = (int)DateTimeUtils.GetCurrentUnixTimestampSeconds(),
                                CacheFrequency = 60,
                                CacheFrequencyUnit = CacheFrequencyUnit.Minutes
                            };

                            addin = CrmAddinModel.FromBlob(sel.Info, blob);

                            // The indexer overwrites any existing entry that has the same AddinId.
                            _blob.CrmAddins[addin.AddinId] = blob;

                            Common.Analytics.Analyst.Current.TrackEvent("Crm.Addin.Added", DictionaryUtils.CreateStringDictionaryAndAdd("AddinType", sel.Info.Type.TypeFullName));
                            res = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                // Both messages are posted before the fragment is told the add finished. addin is
                // non-null only on the recognized path after the blob was updated.
                OnFragment(f =>
                {
                    if (addin != null)
                        _eventBusService.Post(new CrmNewAddinCreatedEventBusMessage(addin));

                    if (res && isUnrecognized)
                    _eventBusService.Post(new RestartRequiredEventBusMessage("New CRM has been added/updated. Restart required"));

                    e.InvokeCompleted(res, ex);
                });
            }
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            _blob = cfg;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing to write, because FragmentOnAdded already changed the blob from LoadFrom.
        /// </summary>
        public Task SaveTo(ConfigurationBlob cfg)
        {
            return Task.CompletedTask;
        }
    }
}
