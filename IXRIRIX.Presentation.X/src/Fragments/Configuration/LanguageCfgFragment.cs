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
    [ConfigFragment(ConfigFragmentType.Language)]
    public class LanguageCfgFragment : BaseCfgFragment, ILanguageCfgFragment
    {
        private readonly ContentElementWrapper _selectBox;

        public LanguageCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Language)
        {
            _selectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Language")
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
            return new[] { new Content("Language".Translate(), _selectBox.Element) };
        }

        public EnumViewModel[] Languages
        {
            set => _selectBox.UpdateComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray());
        }

        public string SelectedLanguage { get => _selectBox.StringValue; set => _selectBox.StringValue = value; }
    }
}
