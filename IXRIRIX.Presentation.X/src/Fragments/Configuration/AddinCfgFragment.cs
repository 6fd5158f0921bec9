using System;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.Addin)]
    public class AddinCfgFragment : BaseCfgFragment, IAddinCfgFragment
    {
        public AddinCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Addin)
        {
        }

        // Only add-ins with web content (IXAddinConfigControl) can show their settings here.
        public IXRIRIX.Common.Addin.IAddinConfigControl ConfigControl { get; set; }

        public override void SetLoaded()
        {
            base.SetLoaded();
            (ConfigControl as IXAddinConfigControl)?.Load((WebWindow)Parent);
        }

        public override Content[] CreateContent()
        {
            return (ConfigControl as IXAddinConfigControl)?.CreateContent();
        }
    }
}
