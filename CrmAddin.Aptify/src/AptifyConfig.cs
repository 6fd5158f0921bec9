/*
 * Builds the settings screen: text boxes for instance, screen pop provider id and user id,
 * followed by the shared event filter controls. LoadConfig reads the stored settings into the
 * boxes and the event helper, and SaveConfig copies them back and writes the whole object to
 * storage. SaveConfig relies on LoadConfig having run first, since the settings object is only
 * created there.
 */
using CrmAddin.Common.Events;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Aptify
{
    public class AptifyConfig : CrmConfiguration
    {
        private TextBox _Instance;
        private TextBox _UserId;
        private TextBox _ScreenPopProviderId;
        private AptifySettings _currentSettings;
		/// <summary>
		/// Owns the event filter controls and moves their values to and from the settings object.
		/// </summary>
		private EventsConfigHelper _eventConfigHelper = new EventsConfigHelper();

        public override BaseControl[] Controls
        {
            get { return _controls.ToArray(); }
        }

        public AptifyConfig(AptifyAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // The event filter values are written into the settings before the three text fields,
            // and the whole object is saved together.
            _eventConfigHelper.SaveSettings(_currentSettings, false);
            _currentSettings.Instance = _Instance.Value;
            _currentSettings.UserId = _UserId.Value;
            _currentSettings.ScreenPopProviderID = _ScreenPopProviderId.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Null storage yields defaults, and the boxes then show empty values.
            _currentSettings = storage == null ? new AptifySettings() : await AptifySettings.LoadAsync(storage).ConfigureAwait(false);
            _Instance.Value = _currentSettings.Instance;
            _UserId.Value = _currentSettings.UserId;
            _ScreenPopProviderId.Value = _currentSettings.ScreenPopProviderID;
			_eventConfigHelper.LoadSettings(_currentSettings);
        }

        private void CreateControls()
        {
            // The constructor runs before any settings are loaded, so these boxes always start
            // empty.
            _Instance = new TextBox { Label = "Instance", Value = _currentSettings?.Instance ?? "" };
            _UserId = new TextBox { Label = "User id", Value = _currentSettings?.UserId ?? "" };
            _ScreenPopProviderId = new TextBox { Label = "Screen pop provider id", Value = _currentSettings?.ScreenPopProviderID ?? "" };
            _controls.Clear();
            // This is the display order, which puts the provider id before the user id.
            _controls.AddRange(new BaseControl[]
            {
                _Instance, _ScreenPopProviderId, _UserId,
            });
			// Event filter controls follow the three text boxes.
			_controls.AddRange(_eventConfigHelper.EventControls);
		}

        private readonly List<BaseControl> _controls = new List<BaseControl>();
    }
}
