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
    [ConfigFragment(ConfigFragmentType.Logging)]
    public class LoggingCfgFragment : BaseCfgFragment, ILoggingFragment
    {
        private readonly ContentElementWrapper _selectBox;

        public LoggingCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Logging)
        {
            _selectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Log level")
                .WithWidth("md")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _selectBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Logging".Translate(), _selectBox.Element) };
        }

        public EnumViewModel[] LogLevels
        {
            set => _selectBox.UpdateComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray());
        }

        public string SelectedLogLevel { get => _selectBox.StringValue; set => _selectBox.StringValue = value; }
    }
}
