/*
 * Configuration fragment that shows policy details as one label under a translated "Policies"
 * heading. The label is created in the constructor, attached to the window in SetLoaded, and its
 * text is replaced each time PolicyDetails is set.
 */
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.PoliciesInfo)]
    public class PoliciesInfoCfgFragment : BaseCfgFragment, IPoliciesInfoCfgFragment
    {
        private readonly ContentElementWrapper _detailsLabel;

        public PoliciesInfoCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.PoliciesInfo)
        {
            _detailsLabel = ContentElement.CreateWithNewId("Label")
                .WithTitle("Policy detail")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _detailsLabel.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] {
                new Content("Policies".Translate(), new[] { _detailsLabel.Element })};
        }

        /// <summary>
        /// The property is write-only and the fragment keeps no copy of the text, so the label is
        /// the only place the details are held.
        /// </summary>
        public string PolicyDetails
        {
            set
            {
                _detailsLabel.UpdateText(value, true);
            }
        }
    }
}
