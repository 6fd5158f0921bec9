using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.Analytics)]
    public class AnalyticsCfgFragment : BaseCfgFragment, IAnalyticsCfgFragment
    {
        private readonly ContentElementWrapper _checkBox;

        public AnalyticsCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Analytics)
        {
            _checkBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Send anonymous usage data")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _checkBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Analytics".Translate(), _checkBox.Element) };
        }

        public bool SendAnalytics
        {
            get => _checkBox.RetrieveValue(false);
            set => _checkBox.UpdateValue(value);
        }
    }
}
