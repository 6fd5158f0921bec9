/*
 * Builds the call toolbar section, which holds a single "Always on top" check box whose state is
 * read and written as a bool through ToolbarAlwaysOnTop. The check box wrapper gets its host
 * window in SetLoaded. The capability hooks have empty bodies, so capability changes have no
 * effect on this section.
 */
using System.Collections.Generic;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.CallToolbar)]
    public class CallToolbarCfgFragment : BaseCfgFragment, IToolbarCfgFragment, IAppCapsFragment
    {
        #region Private Fields

        private readonly ContentElementWrapper _alwaysOnTopCheckBox;
        #endregion

        public CallToolbarCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.CallToolbar)
        {
            // The title is passed with translation requested, and the section caption is
            // translated in CreateContent.
            _alwaysOnTopCheckBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Always on top", true)
                .CreateWrapper();
        }
        /// <summary>
        /// Calls the base first so IsLoaded is set, then parents the check box; the cast throws if
        /// Parent is not a WebWindow.
        /// </summary>
        public override void SetLoaded()
        {
            base.SetLoaded();
            _alwaysOnTopCheckBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content("Call toolbar".Translate(), _alwaysOnTopCheckBox.Element),
            };
        }

        /// <summary>
        /// Reads and writes the check box value through the wrapper as a bool.
        /// </summary>
        public bool ToolbarAlwaysOnTop { get => _alwaysOnTopCheckBox.RetrieveValue<bool>(); set => _alwaysOnTopCheckBox.UpdateValue(value); }

        #region IAppCapsFragment

        /// <summary>
        /// Does nothing, so the given capability set does not change this section.
        /// </summary>
        public void ApplyCaps(ISet<AppCap> cap)
        {
        }

        /// <summary>
        /// Does nothing, whatever the capability or readiness state.
        /// </summary>
        public void HandleCapReady(AppCap cap, bool isReady)
        {
        }

        #endregion
    }
}
