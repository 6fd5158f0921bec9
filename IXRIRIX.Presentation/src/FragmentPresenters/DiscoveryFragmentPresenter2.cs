/*
 * Runs discovery for an access code carried by the event and tells the fragment what should come
 * next. On attach, the fragment gets either the resolved code alone or, in selector mode, the code
 * plus key and value pairs from the branding access code map. After discovery, the result depends
 * on success, on selector mode and on whether a product code is stored in preferences. A
 * NeedsInput result switches the fragment into selector mode before completion is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class DiscoveryFragmentPresenter2 :
        FragmentPresenter<IDiscoveryFragment2>
    {
        private readonly IDiscoveryManager _discoveryManager;

        public DiscoveryFragmentPresenter2(IDiscoveryManager discoveryManager, IViewPresenter parent)
            : base(parent)
        {
            _discoveryManager = discoveryManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            SetupMode(false);
            Fragment.PerformDiscovery += FragmentOnPerformDiscovery;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            Fragment.PerformDiscovery -= FragmentOnPerformDiscovery;
        }

        /// <summary>
        /// Returns whether selector mode was applied; forceEnvMode turns it on whatever the
        /// environment flag says.
        /// </summary>
        private bool SetupMode(bool forceEnvMode = false)
        {
            var code = UcEnvironment.ResolvedAccessCode;
            var envMode = forceEnvMode || UcEnvironment.ProductCodeSelectorMode;

            if (!envMode)
            {
                Fragment.SetupMode(false, code, null);
                return false;
            }

            var m = Branding.Login.AccessCodeMap.Value;
            // Each key in the map is paired with its value, in the order of AllKeys, and passed as
            // the list of choices.
            Fragment.SetupMode(true, code, m.AllKeys.Select(s => new KeyValuePair<string, string>(s, m[s])).ToArray());
            
            return true;
        }

        private async void FragmentOnPerformDiscovery(object sender, DiscoveryEventArgs e)
        {
            Logger.Trace();
            Exception ex = null;
            var declined = false;
            // The code comes from the event here, while DiscoveryFragmentPresenter reads it from
            // the fragment.
            var productCode = e.ProductCode;

            try
            {
                if (!await e.InvokeStarting())
                {
                    // declined marks a refused start, so the result stays Unknown even though
                    // there is no exception.
                    declined = true;
                    return;
                }

                if (productCode.IsNullOrEmpty()) throw new UserFriendlyException("Access code is missing or invalid!");

                await Task.Run(() => _discoveryManager.PerformDiscovery(productCode)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                OnFragment(f =>
                {
                    // Any exception or a declined start gives Unknown. Success outside selector
                    // mode gives ReadyToLogin. Success in selector mode gives
                    // NeedsToCheckAccessCode when a code is stored in preferences, and NeedsInput
                    // otherwise.
                    var res = DiscoveryEventArgs.DiscoveryResult.Unknown;

                    if (ex == null && !declined)
                    {
                        if (!UcEnvironment.ProductCodeSelectorMode)
                            res = DiscoveryEventArgs.DiscoveryResult.ReadyToLogin;
                        else
                        {
                            res = UcEnvironment.IsProductCodeStoredInPreferences
                                ? DiscoveryEventArgs.DiscoveryResult.NeedsToCheckAccessCode
                                : DiscoveryEventArgs.DiscoveryResult.NeedsInput;
                        }
                    }

                    // Only NeedsInput re-runs SetupMode with forceEnvMode true, so the choice list
                    // is in place before the fragment receives the result.
                    if (ex == null && res == DiscoveryEventArgs.DiscoveryResult.NeedsInput)
                    {
                        SetupMode(true);
                    }

                    e.InvokeCompleted(res, ex);
                });
            }
        }
    }
}
