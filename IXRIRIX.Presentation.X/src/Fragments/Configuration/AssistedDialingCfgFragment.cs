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
    [ConfigFragment(ConfigFragmentType.AssistedDialing)]
    public class AssistedDialingCfgFragment : BaseCfgFragment, IAssistedDialingCfgFragment
    {
        private readonly ContentElementWrapper _checkBox;

        public AssistedDialingCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.AssistedDialing)
        {
            _checkBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Use automatic number correction")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _checkBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Assisted dialing".Translate(), _checkBox.Element) };
        }

        public bool UseAutomaticNumberCorrection
        {
            get => _checkBox.RetrieveValue(false);
            set => _checkBox.UpdateValue(value);
        }
    }
}
