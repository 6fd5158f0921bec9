/*
 * Builds the add-in's settings form and moves values between its controls and CodasSettings. The
 * controls are created once, in the constructor. LoadConfig must run before SaveConfig, because
 * SaveConfig writes into the settings object that LoadConfig created. The events checkbox decides
 * whether the reporter path, the log option and the shared event-filter controls are enabled. It
 * does so both on load and whenever it is toggled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Codas
{
    public class CodasConfig : CrmConfiguration
    {
        /// <summary>
        /// Order in this list is the order on screen: connection fields, the events heading and
        /// options, then the helper's filter controls.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _url;
        private TextBox _apiKey;
        private OptionButton _eventsEnabled;
        private FilePicker _exePath;
        private OptionButton _addLogParam;
        private EventsConfigHelper _eventsConfig;
        private CodasSettings _currentSettings;

        public CodasConfig(CodasAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Copies the control values into the loaded settings and lets the events helper write its
        /// filter fields. It then serializes everything to storage; a null storage throws
        /// ArgumentNullException from SaveTo.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = this._url.Value;
            _currentSettings.ApiKey = this._apiKey.Value;
            _currentSettings.ExePath = this._exePath.Value;
            _currentSettings.EventsEnabled = this._eventsEnabled.Selected;
            _currentSettings.AddLogParam = this._addLogParam.Selected;

            _eventsConfig.SaveSettings(_currentSettings);
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// A null storage gives default settings, so the form still fills.
        /// </summary>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new CodasSettings();
            }
            else
            {
                _currentSettings = await CodasSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _url.Value = _currentSettings.Url;
            _apiKey.Value = _currentSettings.ApiKey;
            _eventsEnabled.Selected = _currentSettings.EventsEnabled;
            // The path is set after the checkbox, whose change handler resets the path, so the
            // stored path is what remains.
            _exePath.Value = _currentSettings.ExePath;
            _addLogParam.Selected = _currentSettings.AddLogParam;


            _eventsConfig.LoadSettings(_currentSettings);
            // With chained assignment, all three enable states follow the events checkbox.
            _eventsConfig.ControlsEnabled = _exePath.Enabled = _addLogParam.Enabled = _eventsEnabled.Selected;

        }

        private void CreateControls()
        {
            var addin = (CodasAddin)Addin;

            _eventsConfig = new EventsConfigHelper();

            _url = new TextBox
            {
                Label = "URL"
            };

            _apiKey = new TextBox
            {
                Label = "API key",
                IsPassword = true
            };

            var eventsHeading = new Tip
            {
                Value = "Events environment",

                IsSubHeading = true
            };

            _eventsEnabled = new OptionButton
            {
                Type = OptionButton.OptionButtonType.CheckBox,
                Label = "Enabled",
                Selected = false
            };
            // Toggling the checkbox either way also puts the default install path into the path
            // field, replacing any path chosen before.
            _eventsEnabled.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(OptionButton.Selected))
                {

                    _eventsConfig.ControlsEnabled = _exePath.Enabled = _addLogParam.Enabled = _eventsEnabled.Selected;
                    _exePath.Value = @"C:\Program Files (x86)\Codas\Shared\Live\Bin\cticmd.exe";
                }
            };

            _addLogParam = new OptionButton
            {
                Type = OptionButton.OptionButtonType.CheckBox,
                Label = "Add /log param",
                Selected = false
            };

            _exePath = new FilePicker
            {
                Label = "Path to event reporter (cticmd.exe)",
                Filter = "cticmd.exe|cticmd.exe|All files (*.*)|*.*",
                InitialDirectory = Environment.SpecialFolder.MyComputer
            };

            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _url,
                _apiKey,
                eventsHeading,
                _eventsEnabled,
                _exePath,
                _addLogParam
            });
            // The helper's event filter controls follow the add-in's own controls.
            _controls.AddRange(_eventsConfig.EventControls);

        }
    }
}
