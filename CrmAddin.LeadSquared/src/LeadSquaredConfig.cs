/*
 * Builds the add-in's settings form: two password boxes for the keys, a button, and a list of
 * activity types used for new phone activities. LoadConfig fills the boxes from stored settings
 * and, when both keys are present, fills the list in the background; the button does the same on
 * demand. Filling the list authenticates through the add-in's CreateClient using the keys
 * currently typed, so it also rewrites the host in the settings object held here. SaveConfig
 * writes the three control values back into that object and stores it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.LeadSquared.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.LeadSquared
{
    public class LeadSquaredConfig : CrmConfiguration
    {
        private TextBox _AccessKey;

        private TextBox _SecretKey;

        private Button _populateOptions;

        private OptionList _NewActivityType;

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        /// <summary>
        /// Assigned only in LoadConfig; SaveConfig and PopulateActivityTypes write into it, so
        /// LoadConfig has to run before either of them.
        /// </summary>
        private LeadSquaredSettings _currentSettings;

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the form's own control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public LeadSquaredConfig(LeadSquaredAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // The form values overwrite the loaded settings before SaveTo writes them; fields not
            // on the form keep their loaded values.
            _currentSettings.AccessKey = _AccessKey.Value;
            _currentSettings.SecretKey = _SecretKey.Value;
            _currentSettings.NewActivityType = (string)_NewActivityType.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new LeadSquaredSettings();
            }
            else
            {
                LeadSquaredSettings leadSquaredSettings = await LeadSquaredSettings.LoadAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
                _currentSettings = leadSquaredSettings;
            }

            _AccessKey.Value = _currentSettings.AccessKey;
            _SecretKey.Value = _currentSettings.SecretKey;
            // The list is filled without being awaited, so LoadConfig returns before the request
            // completes, and any failure is handled inside PopulateActivityTypes.
            if (!string.IsNullOrEmpty(_AccessKey.Value) && !string.IsNullOrEmpty(_SecretKey.Value))
            {
                _ = Task.Run(async delegate
                {
                    await PopulateActivityTypes().ConfigureAwait(continueOnCapturedContext: true);
                });
            }
        }

        /// <summary>
        /// Uses the keys typed in the form rather than the saved ones, copying them into the
        /// settings first because CreateClient reads them from there. Only entries with EventType
        /// "2" are offered, keyed by ActivityEvent and shown by ActivityEventName. The list is
        /// cleared first so repeated runs do not duplicate entries, then enabled and set to the
        /// saved type, or to empty when none is saved.
        /// </summary>
        private async Task PopulateActivityTypes()
        {
            try
            {
                _currentSettings.AccessKey = _AccessKey.Value;
                _currentSettings.SecretKey = _SecretKey.Value;
                JArray jArray = await (await (base.Addin as LeadSquaredAddin).CreateClient(_currentSettings).ConfigureAwait(continueOnCapturedContext: false)).ListAsync("ProspectActivity.svc/ActivityTypes.Get").ConfigureAwait(continueOnCapturedContext: true);
                _NewActivityType.Items.Clear();
                foreach (JToken item in jArray)
                {
                    if ((string)item["EventType"] == "2")
                    {
                        string activityEvent = (string)item["ActivityEvent"];
                        string activityEventName = (string)item["ActivityEventName"];
                        _NewActivityType.Items.Add(new OptionList.ListItem(activityEvent, activityEventName, false, _NewActivityType));
                    }
                }
                _NewActivityType.Enabled = true;
                _NewActivityType.Value = _currentSettings.NewActivityType ?? "";
            }
            catch (System.Exception ex)
            {
                // Any failure, from authentication to parsing, is logged and shown as an appended
                // placeholder entry with an empty value.
                Logger.Exception(ex);
                _NewActivityType.Items.Add(new OptionList.ListItem("", "Problem getting activity types", false, _NewActivityType));
            }
        }

        private void CreateControls()
        {
            _AccessKey = new TextBox
            {
                Label = "Access key",
                IsPassword = true
            };
            _SecretKey = new TextBox
            {
                Label = "Secret key",
                IsPassword = true
            };
            _populateOptions = new Button
            {
                Label = "Populate options"
            };
            _populateOptions.Clicked += async delegate
            {
                // Fetches only when both keys are filled in; otherwise the click does nothing.
                if (!string.IsNullOrEmpty(_AccessKey.Value) && !string.IsNullOrEmpty(_SecretKey.Value))
                {
                    await PopulateActivityTypes().ConfigureAwait(continueOnCapturedContext: true);
                }
            };
            // Starts empty; entries arrive from PopulateActivityTypes.
            _NewActivityType = new OptionList(Enumerable.Empty<string>())
            {
                Label = "Type for new Activities",
                ListType = default(OptionList.OptionListType)
            };
            // Clearing first keeps the list to exactly these four controls, in this display order.
            _controls.Clear();
            _controls.AddRange(new BaseControl[3] { _AccessKey, _SecretKey, _populateOptions });
            _controls.Add(_NewActivityType);
        }
    }
}
