/*
 * Builds the Freshdesk settings form and moves values between its controls and one
 * FreshdeskSettings object. The constructor creates the controls once. LoadConfig loads settings,
 * or takes defaults when storage is null, and pushes them into the controls. SaveConfig copies the
 * control values back into that same object and writes it, so LoadConfig must run before
 * SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Freshdesk
{
    public class FreshdeskConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        public FreshdeskConfig(FreshdeskAddin addin) : base(addin)
        {
            CreateControls();
        }

        private TextBox _domain;
        private TextBox _apiKey;
        private OptionList _contactType;
        private OptionButton _getCompanyNames;
        private OptionButton _getExtraData;
        private OptionButton _createTicket;
        private OptionButton _createActivity;

        private FreshdeskSettings _currentSettings;

        /// <summary>
        /// ToArray hands each caller a new array, so callers cannot alter the stored list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Domain = _domain.Value;
            _currentSettings.ApiKey = _apiKey.Value;
            // Stores the combo position as ContactType (0 all, 1 verified, 2 unverified, in the
            // option order set in CreateControls); at least one index must be selected.
            _currentSettings.ContactType = _contactType.SelectedIndices[0];
            _currentSettings.GetCompanyNames = _getCompanyNames.Selected;
            _currentSettings.GetExtraData = _getExtraData.Selected;
            // Only the ticket radio is read; on load the timeline radio is set to its opposite.
            _currentSettings.CreatePhoneActivityActionIsCreateTicket = _createTicket.Selected;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Defaults built here with null storage carry no Storage of their own.
            _currentSettings = storage == null ? new FreshdeskSettings() : await FreshdeskSettings.LoadAsync(storage).ConfigureAwait(false);
            _domain.Value = _currentSettings.Domain;
            _apiKey.Value = _currentSettings.ApiKey;
            _contactType.SelectedIndices = new[] {_currentSettings.ContactType};
            _getCompanyNames.Selected = _currentSettings.GetCompanyNames;
            _getExtraData.Selected = _currentSettings.GetExtraData;
            _createTicket.Selected = _currentSettings.CreatePhoneActivityActionIsCreateTicket;
            _createActivity.Selected = !_currentSettings.CreatePhoneActivityActionIsCreateTicket;
        }

        private void CreateControls()
        {
            _domain = new TextBox {Label = "Domain"};
            _apiKey = new TextBox {Label = "API key", IsPassword = true};
            _getCompanyNames = new OptionButton {Label = "Always get company names (slower, uses more API calls)"};
            _getExtraData = new OptionButton {Label = "Get extra data (slower, uses more API calls)"};
            var endActionHeading = new Tip {IsSubHeading = true, Value = "Call end activity action (when enabled):"};
            // These starting states last only until LoadConfig sets both radios from the stored
            // flag; for default settings that flag is false, so Create timeline entry ends up
            // selected.
            _createTicket = new OptionButton { Type = OptionButton.OptionButtonType.Radio, Label = "Create ticket", Selected = true };
            _createActivity = new OptionButton { Type = OptionButton.OptionButtonType.Radio, Label = "Create timeline entry", Selected = false };
            _contactType = new OptionList(new[] { "All contacts", "Verified only", "Unverified only" }) { Label = "Contact state", ListType = OptionList.OptionListType.ComboBox };

            _controls.Clear();
            // The order of this list is the order in which Controls returns the controls.
            _controls.AddRange(new BaseControl[] { _domain, _apiKey, _contactType, _getCompanyNames, _getExtraData, endActionHeading, _createTicket, _createActivity});
        }
    }
}
