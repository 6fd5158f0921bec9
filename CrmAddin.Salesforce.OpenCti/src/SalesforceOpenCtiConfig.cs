/*
 * Builds the add-in's settings form and moves values between it and SalesforceOpenCtiSettings. Two
 * radio buttons choose between popping records in a new tab or in the current tab, three text
 * boxes hold override URLs for contacts, accounts and leads, and a tip explains them. LoadConfig
 * must run before SaveConfig, because _currentSettings is first assigned there; SaveConfig writes
 * the control values back into that same object and stores it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Salesforce.OpenCti
{
    public class SalesforceOpenCtiConfig : CrmConfiguration
    {
        /// <summary>
        /// Each read of Controls copies this list into a new array, so callers cannot change the
        /// form's own list.
        /// </summary>
        readonly List<BaseControl> _controls = new List<BaseControl>();
        public override BaseControl[] Controls => _controls.ToArray();

        private OptionButton _PopMode;
        private OptionButton _PopCurrentTab;
        private TextBox _ContactOverrideUrl;
        private TextBox _AccountOverrideUrl;
        private TextBox _LeadOverrideUrl;
        private Tip _overrideLabel;

        /// <summary>
        /// Null from construction until LoadConfig assigns it; CreateControls runs before that, so
        /// its text boxes start as empty strings.
        /// </summary>
        private SalesforceOpenCtiSettings _currentSettings;

        public SalesforceOpenCtiConfig(SalesforceOpenCtiAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only the new-tab button is read, and the stored flag is its inverse: new tab
            // selected gives PopViaOpenCTI false. Null text box values are stored as empty
            // strings.
            _currentSettings.PopViaOpenCTI = !_PopMode.Selected;
            _currentSettings.ContactOverrideUrl = _ContactOverrideUrl.Value ?? "";
            _currentSettings.AccountOverrideUrl = _AccountOverrideUrl.Value ?? "";
            _currentSettings.LeadOverrideUrl = _LeadOverrideUrl.Value ?? "";
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // With no storage the defaults apply: PopViaOpenCTI is false, so the new-tab button
            // ends up selected and the URL boxes empty.
            if (storage == null)
            {
                _currentSettings = new SalesforceOpenCtiSettings();
            }
            else
            {
                _currentSettings = await SalesforceOpenCtiSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            _PopMode.Selected = !_currentSettings.PopViaOpenCTI;
            // The two radio buttons are always set as opposites, so one of them is selected after
            // loading.
            _PopCurrentTab.Selected = !_PopMode.Selected;
            _ContactOverrideUrl.Value = _currentSettings.ContactOverrideUrl;
            _AccountOverrideUrl.Value = _currentSettings.AccountOverrideUrl;
            _LeadOverrideUrl.Value = _currentSettings.LeadOverrideUrl;
        }

        private void SetCustomUrlsEnabled(bool enabled)
        {
            _ContactOverrideUrl.Enabled = enabled;
            _AccountOverrideUrl.Enabled = enabled;
            _LeadOverrideUrl.Enabled = enabled;
        }

        private void CreateControls()
        {
            _controls.Clear();

            _PopMode = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Pop in new tab",
            };
            // Both handlers lead to the same state: URL boxes are enabled while the new-tab button
            // is selected and disabled while the current-tab button is, as the tip says the
            // overrides apply only to new-tab pops.
            _PopMode.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals(nameof(_PopMode.Selected), System.StringComparison.Ordinal))
                {
                    SetCustomUrlsEnabled(_PopMode.Selected);
                }
            };
            _PopCurrentTab = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Pop in current tab",
            };
            _PopCurrentTab.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals(nameof(_PopCurrentTab.Selected), System.StringComparison.Ordinal))
                {
                    SetCustomUrlsEnabled(!_PopCurrentTab.Selected);
                }
            };
            _ContactOverrideUrl = new TextBox
            {
                Label = "Contact URL",
                Value = _currentSettings?.ContactOverrideUrl ?? "",
            };
            _AccountOverrideUrl = new TextBox
            {
                Label = "Account URL",
                Value = _currentSettings?.AccountOverrideUrl ?? "",
            };
            _LeadOverrideUrl = new TextBox
            {
                Label = "Lead URL",
                Value = _currentSettings?.LeadOverrideUrl ?? "",
            };
            _overrideLabel = new Tip
            {
                Value = "Leave blank for default, {ID} is replaced with record id. Only works if 'Pop in new tab' is used.",
            };
            // The form lists the account URL box before the contact box.
            _controls.AddRange(new BaseControl[] { _PopMode, _PopCurrentTab, _AccountOverrideUrl, _ContactOverrideUrl, _LeadOverrideUrl, _overrideLabel });
        }
    }
}
