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
    [ConfigFragment(ConfigFragmentType.Anp)]
    public class AnpCfgFragment : BaseCfgFragment, IAutoNumberPresentationCfgFragment
    {
        private readonly ContentElementWrapper _enabledCheckBox;
        private readonly ContentElementWrapper _matchingSelectBox;
        private readonly ContentElementWrapper _numberSelectBox;
        private ObservableCollectionEx<OutgoingNumberViewModel> _numbers;

        public AnpCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Anp)
        {
            _enabledCheckBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Automatic number presentation")
                .CreateWrapper();
            _matchingSelectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Number matching")
                .WithWidth("md")
                .WithComboboxItems(EnumViewModel.FromEnum<AutoNumberMatching>().Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray())
                .CreateWrapper();
            _numberSelectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Default outgoing number")
                .WithWidth("md")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _enabledCheckBox.Parent = (WebWindow)Parent;
            _matchingSelectBox.Parent = (WebWindow)Parent;
            _numberSelectBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Automatic number presentation".Translate(), _enabledCheckBox.Element, _matchingSelectBox.Element, _numberSelectBox.Element) };
        }

        public bool AnpEnabled
        {
            get => _enabledCheckBox.RetrieveValue(false);
            set => _enabledCheckBox.UpdateValue(value);
        }

        public AutoNumberMatching NumberMatching
        {
            get => _matchingSelectBox.StringValue.ToSafeEnum(AutoNumberMatching.FirstInLine);
            set => _matchingSelectBox.StringValue = value.ToString();
        }

        public string SelectedDefaultAnpOutgoingNumberId
        {
            get => _numberSelectBox.StringValue;
            set => _numberSelectBox.StringValue = value;
        }

        public ObservableCollectionEx<OutgoingNumberViewModel> DefaultAnpOutgoingNumbers
        {
            set
            {
                if (_numbers != null)
                    _numbers.CollectionChanged -= OnNumbersChanged;
                _numbers = value;
                if (_numbers != null)
                    _numbers.CollectionChanged += OnNumbersChanged;
                UpdateItems();
            }
        }

        private void OnNumbersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateItems();
        }

        private void UpdateItems()
        {
            _numberSelectBox.UpdateComboboxItems(_numbers.ToEnumerableWithNullCheck()
                .Select(s => new ComboBoxItem(s.TranslatedDisplayName, s.Id)).ToArray());
        }
    }
}
