using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.LicensingInfo)]
    public class LicensingInfoCfgFragment : BaseCfgFragment, ILicensingInfoCfgFragment
    {
        private readonly ContentElementWrapper _packsLabel;
        private readonly ContentElementWrapper _detailsLabel;

        public LicensingInfoCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.LicensingInfo)
        {
            _packsLabel = ContentElement.CreateWithNewId("Label")
                .WithTitle("License packs")
                .CreateWrapper();
            _detailsLabel = ContentElement.CreateWithNewId("Label")
                .WithTitle("License details")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _packsLabel.Parent = (WebWindow)Parent;
            _detailsLabel.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Licensing".Translate(), _packsLabel.Element, _detailsLabel.Element) };
        }

        // The texts come preformatted and are shown as they are.
        public string LicensePacks
        {
            set => _packsLabel.UpdateText(value, false);
        }

        public string LicenseDetails
        {
            set => _detailsLabel.UpdateText(value, false);
        }
    }
}
