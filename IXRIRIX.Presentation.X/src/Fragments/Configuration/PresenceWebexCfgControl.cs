/*
 * Configuration fragment with one checkbox labelled for chat through Cisco Webex, shown under a
 * translated "Presence" heading. It exposes its state as ChatThroughTeams through the same
 * fragment interface the Teams fragment uses. ApplyCaps enables the box from the TEAMS_ENABLED
 * capability, and readiness updates are ignored.
 */
using System;
using System.Collections.Generic;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{

    [ConfigFragment(ConfigFragmentType.Webex)]
    public class PresenceWebexCfgControl : BaseCfgFragment, IPresenceTeamsCfgFragment, IAppCapsFragment
    {
        private readonly ContentElementWrapper _checkBox;

        public PresenceWebexCfgControl(BaseView parent)
            : base(parent, ConfigFragmentType.Webex)
        {
            _checkBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Enable chat through Cisco Webex")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _checkBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] {
                new Content("Presence".Translate(), new[] { _checkBox.Element }),
            };
        }
        /// <summary>
        /// Reads and writes the checkbox directly through BoolValue; the fragment keeps no separate
        /// copy.
        /// </summary>
        public bool ChatThroughTeams
        {
            get
            {
                return _checkBox.BoolValue;
            }
            set
            {
                _checkBox.BoolValue = value;
            }
        }

        public void ApplyCaps(ISet<AppCap> cap)
        {
            // The enabled state follows the TEAMS_ENABLED flag in the given set. A null set throws
            // on Contains.
            _checkBox.UpdateEnabled(cap.Contains(AppCap.TEAMS_ENABLED));
        }

        public void HandleCapReady(AppCap cap, bool isReady)
        {
            // Not interested in updated status
        }
    }
}
