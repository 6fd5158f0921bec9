using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    // Shows the branded logo with the product name and version.
    [ConfigFragment(ConfigFragmentType.Logo)]
    public class LogoCfgFragment : BaseCfgFragment
    {
        private readonly ContentElementWrapper _logoLabel;

        [Brandable("AboutLogoImage", Modifier = BrandingModifiers.Optional)]
        private RawImage AboutLogoImage { get; set; }

        public LogoCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Logo)
        {
            this.ApplyBranding(null);
            _logoLabel = ContentElement.CreateWithNewId("Label")
                .WithIcon(AboutLogoImage)
                .WithText($"{UcEnvironment.AppName} {UcEnvironment.Version}", false)
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _logoLabel.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content(null, _logoLabel.Element) };
        }
    }
}
