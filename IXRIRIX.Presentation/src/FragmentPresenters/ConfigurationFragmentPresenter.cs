/*
 * Keeps a configuration fragment filled with the values it asks for, reading them from the
 * session's configuration blob on attach and again whenever the session raises
 * ConfigurationUpdated.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class ConfigurationFragmentPresenter : FragmentPresenter<IConfigurationFragment>
    {
        private readonly UcSession _session;

        public ConfigurationFragmentPresenter(IViewPresenter parent, UcSession session) : base(parent)
        {
            _session = session;
            // Subscribed in the constructor rather than on attach, so updates are routed through
            // OnFragment.
            _session.ConfigurationUpdated += SessionOnConfigurationUpdated;
        }

        private void SessionOnConfigurationUpdated(object sender, System.EventArgs e)
        {
            OnFragment(ReloadItems);
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            ReloadItems(Fragment);
        }

        private void ReloadItems(IConfigurationFragment f)
        {
            var cfg = _session.GetConfigurationBlob().Items;
            foreach (var key in f.RequiredConfigurationItems)
            {
                // A key missing from the blob is passed as the dictionary's default value rather
                // than skipped, so the fragment hears about every required key.
                f.LoadConfigItem(key, cfg.GetValueOrDefault(key));
            }
        }
    }
}
