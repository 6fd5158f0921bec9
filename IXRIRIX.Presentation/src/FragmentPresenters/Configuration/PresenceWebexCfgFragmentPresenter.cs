/*
 * Loads and saves the chat-through-Webex switch under one configuration key. A missing key reads
 * as the text of false before To<bool> converts it. Saving writes the bool's ToString text, so
 * "True" or "False" round-trips.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class PresenceWebexCfgFragmentPresenter : FragmentPresenter<IPresenceWebexCfgFragment>, ICfgFragmentPresenter
    {
        public PresenceWebexCfgFragmentPresenter(IViewPresenter parent) : base(parent) {}

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            Fragment.ChatThroughWebex = cfg.Items.GetValueOrDefault("ConfigurationItems.WebexIntegrationEnabled", false.ToString()).To<bool>();
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            cfg.Items["ConfigurationItems.WebexIntegrationEnabled"] = Fragment.ChatThroughWebex.ToString();
            return Task.CompletedTask;
        }
    }
}
