/*
 * Drives a configuration wizard. When its fragment attaches, it asks the presenter factory for
 * presenters for each child config fragment, binds them, and lets the config presenters among them
 * load from the session's configuration blob. On the fragment's Save event, every config presenter
 * writes into a blob, the session stores it off the UI thread, the wizard is marked configured,
 * and the outcome is reported back through the event args. Detaching unbinds all child presenters
 * and tells each distinct fragment once that it was detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Pool;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.FragmentPresenters.Configuration;
using Ext = IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class ConfigWizardFragmentPresenter : FragmentPresenter<IConfigWizardFragment>
    {
        private readonly UcSession _session;
        private readonly IPresenterFactory _presenterFactory;
        /// <summary>
        /// Every child presenter created on attach. Save uses it to reach the config presenters and
        /// detach uses it to unbind them. It is cleared on detach.
        /// </summary>
        private readonly List<IFragmentPresenter> _fragmentPresenters = new List<IFragmentPresenter>();

        public ConfigWizardFragmentPresenter(UcSession session, IPresenterFactory presenterFactory,
            IViewPresenter parent) :
            base(parent)
        {
            _session = session;
            _presenterFactory = presenterFactory;
        }

        protected override async void OnAttachFragment()
        {
            Fragment.Save += FragmentOnSave;
            var cfg = _session.GetConfigurationBlob();
            foreach (var fragment in Fragment.ConfigFragments)
            {
                // The factory may return several presenters, or none, for one fragment type, and
                // all of them are given the same fragment instance.
                var presenters = _presenterFactory.CreateFragmentPresenters(Parent, fragment.GetType());
                _fragmentPresenters.AddRange(presenters);
                foreach (var presenter in presenters)
                {
                    presenter.Fragment = fragment;
                    if (presenter is ICfgFragmentPresenter cfp)
                    {
                        // Loads run one after another in fragment order. ConfigureAwait(true)
                        // resumes on the captured context before the next fragment is assigned.
                        await cfp.LoadFrom(cfg).ConfigureAwait(true);
                    }
                }
            }
        }

        private async void FragmentOnSave(object sender, AsyncEventArgs e)
        {
            Exception exception = null;
            var blob = _session.GetConfigurationBlob();
            try
            {
                // If InvokeStarting answers false, nothing is written, and the finally block still
                // reports completion with a null exception.
                if (!await e.InvokeStarting()) return;
                foreach (var f in _fragmentPresenters.OfType<ICfgFragmentPresenter>())
                {
                    try
                    {
                        await f.SaveTo(blob).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        // A failing presenter is only logged, so the remaining presenters still
                        // save and the blob is stored with whatever they wrote.
                        Logger.Exception(ex);
                    }
                }
                // The update runs on a thread-pool thread. The wizard is marked configured only if
                // it did not throw.
                await Task.Run(() => _session.UpdateConfiguration(blob, true));
                UcEnvironment.SetConfigWizardConfigured();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // Completion is reported in every case, carrying the captured exception or null.
                OnFragment(f =>
                {
                    e.InvokeCompleted(exception);
                });
            }
        }

        protected override void OnDetachFragment()
        {
            // A HashSet is used because several presenters can share one fragment, so each
            // fragment gets Detached once. Presenters that had no fragment are dropped by the null
            // filter.
            var fragments = new HashSet<IFragment>();
            foreach (var presenter in _fragmentPresenters)
            {
                fragments.Add(presenter.Fragment);
                presenter.Fragment = null;
            }
            foreach (var fragment in fragments.Where(w=> w != null))
            {
                fragment.Detached();
            }
            _fragmentPresenters.Clear();
        }
    }
}
