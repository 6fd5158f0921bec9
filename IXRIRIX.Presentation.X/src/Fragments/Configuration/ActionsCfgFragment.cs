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
    [ConfigFragment(ConfigFragmentType.Actions)]
    public class ActionsCfgFragment : BaseCfgFragment, IActionsCfgFragment
    {
        private readonly ContentElementWrapper _checkBox;

        public ActionsCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Actions)
        {
            _checkBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Prefer the edit action")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _checkBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Actions".Translate(), _checkBox.Element) };
        }

        public bool PreferEditAction
        {
            get => _checkBox.RetrieveValue(false);
            set => _checkBox.UpdateValue(value);
        }
    }
}
