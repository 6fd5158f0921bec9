/*
 * Configuration fragment with one checkbox that turns chat through Microsoft Teams on or off,
 * shown under a translated "Presence" heading. ChatThroughTeams reads and writes the checkbox
 * state directly. ApplyCaps enables the box only when the capability set contains TEAMS_ENABLED,
 * and later readiness updates are ignored.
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

    [ConfigFragment(ConfigFragmentType.Teams)]
    public class PresenceTeamsCfgControl: BaseCfgFragment, IPresenceTeamsCfgFragment, IAppCapsFragment
    {
        private readonly ContentElementWrapper _checkBox;

        public PresenceTeamsCfgControl(BaseView parent)
            : base(parent, ConfigFragmentType.Teams)
        {
            _checkBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Enable chat through Microsoft Teams")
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
        /// State lives only in the checkbox and goes through BoolValue, with no fallback value as
        /// used elsewhere.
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
            // The box is disabled, not hidden, when the capability is absent. A null set throws on
            // Contains.
            _checkBox.UpdateEnabled(cap.Contains(AppCap.TEAMS_ENABLED));
        }

        public void HandleCapReady(AppCap cap, bool isReady)
        {
            // Not interested in updated status
        }
    }
}
