using System;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.NewIntegration)]
    public class AddNewIntegrationCfgFragment : BaseCfgFragment, IAddNewCrmAddinCfgFragment
    {
        private readonly ContentElementWrapper _addinSelectBox;
        private readonly ContentElementWrapper _addButton;
        private readonly ContentElementWrapper _unlockTextBox;
        private readonly ContentElementWrapper _unlockButton;

        public event EventHandler<AddNewAddinAsyncEventArgs> Added;
        public event EventHandler<UnlockAddinAsyncEventArgs> Unlock;

        public AddNewIntegrationCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.NewIntegration)
        {
            _addinSelectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Integration")
                .WithWidth("lg")
                .CreateWrapper();
            _addButton = ContentElement.CreateWithNewId("Button")
                .WithText("Add")
                .CreateWrapper();
            _unlockTextBox = ContentElement.CreateWithNewId("TextBox")
                .WithTitle("Unlock code")
                .WithWidth("md")
                .CreateWrapper();
            _unlockButton = ContentElement.CreateWithNewId("Button")
                .WithText("Unlock")
                .CreateWrapper();
            _addButton.ButtonClick += (sender, args) => Added?.Invoke(this, new AddNewAddinAsyncEventArgs(_addinSelectBox.StringValue) { Completed = (added, exception) => ShowError(exception) });
            _unlockButton.ButtonClick += (sender, args) => Unlock?.Invoke(this, new UnlockAddinAsyncEventArgs(_unlockTextBox.StringValue) { Completed = ShowError });
        }

        private static void ShowError(Exception exception)
        {
            if (exception != null)
                MessageBoxUtils.ShowException(exception, "Error");
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _addinSelectBox.Parent = (WebWindow)Parent;
            _addButton.Parent = (WebWindow)Parent;
            _unlockTextBox.Parent = (WebWindow)Parent;
            _unlockButton.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content("Add new integration".Translate(), _addinSelectBox.Element, _addButton.Element),
                new Content("Unlock".Translate(), _unlockTextBox.Element, _unlockButton.Element)
            };
        }

        public CrmAddinInfoViewModel[] AvailableAddins
        {
            set => _addinSelectBox.UpdateComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.TranslatedDisplayText ?? s.DisplayText, s.Id)).ToArray());
        }

        public string SelectedAddinId
        {
            set => _addinSelectBox.StringValue = value;
        }
    }
}
