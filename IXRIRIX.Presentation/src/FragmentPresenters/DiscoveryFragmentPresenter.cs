/*
 * Runs discovery for the access code held by the fragment. Attaching seeds the fragment's
 * ProductCode from the environment's resolved access code and subscribes to PerformDiscovery, and
 * detaching unsubscribes.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class DiscoveryFragmentPresenter :
        FragmentPresenter<IDiscoveryFragment>
    {
        private readonly IDiscoveryManager _discoveryManager;

        public DiscoveryFragmentPresenter(IViewPresenter parent, IDiscoveryManager discoveryManager)
            : base(parent)
        {
            _discoveryManager = discoveryManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            Fragment.ProductCode = UcEnvironment.ResolvedAccessCode;
            Fragment.PerformDiscovery += FragmentOnPerformDiscovery;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            Fragment.PerformDiscovery -= FragmentOnPerformDiscovery;
        }

        /// <summary>
        /// The code is read from the fragment before the start check. An empty code throws a
        /// UserFriendlyException, and that or any exception from discovery is passed to
        /// InvokeCompleted through OnFragment; a declined start completes with null.
        /// </summary>
        private async void FragmentOnPerformDiscovery(object sender, AsyncEventArgs e)
        {
            Logger.Trace();
            Exception ex = null;
            var productCode = Fragment.ProductCode;

            try
            {
                if (!await e.InvokeStarting()) return;

                if (productCode.IsNullOrEmpty()) throw new UserFriendlyException("Access code is missing or invalid!");

                // Discovery runs on a thread-pool task, so the calling context is not held while
                // it works.
                await Task.Run(() => _discoveryManager.PerformDiscovery(productCode)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                OnFragment(f => { e.InvokeCompleted(ex); });
            }
        }
    }
}
