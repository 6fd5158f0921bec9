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
    [ConfigFragment(ConfigFragmentType.AppBar)]
    public class AppBarCfgFragment : BaseCfgFragment, IAppBarCfgFragment
    {
        private readonly ContentElementWrapper _modeSelectBox;
        private ObservableCollectionEx<AppBarModeViewModel> _modes;

        public AppBarCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.AppBar)
        {
            _modeSelectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("App bar mode")
                .WithWidth("md")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _modeSelectBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("App bar".Translate(), _modeSelectBox.Element) };
        }

        public ObservableCollectionEx<AppBarModeViewModel> AppBarModes
        {
            set
            {
                if (_modes != null)
                    _modes.CollectionChanged -= OnModesChanged;
                _modes = value;
                if (_modes != null)
                    _modes.CollectionChanged += OnModesChanged;
                UpdateItems();
            }
        }

        public AppBarMode SelectedAppBarMode
        {
            get => _modeSelectBox.StringValue.ToSafeEnum(AppBarMode.DialingUsingCallback);
            set => _modeSelectBox.StringValue = value.ToString();
        }

        private void OnModesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateItems();
        }

        private void UpdateItems()
        {
            _modeSelectBox.UpdateComboboxItems(_modes.ToEnumerableWithNullCheck()
                .Select(s => new ComboBoxItem(s.TranslatedDisplayName, s.AppBarMode.ToString())).ToArray());
        }
    }
}
