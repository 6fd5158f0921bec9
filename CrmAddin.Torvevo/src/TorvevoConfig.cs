/*
 * Backs the add-in's settings screen with three text boxes: the URL, the masked access key and the
 * lead group id. LoadConfig must run before SaveConfig, because it creates the settings object
 * that SaveConfig fills from the boxes and writes back. Any other settings fields are saved
 * exactly as they were loaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Torvevo
{
    public class TorvevoConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _accessKey;
        private TextBox _url;
        private TextBox _leadGroupId;
        /// <summary>
        /// Null until LoadConfig runs.
        /// </summary>
        private TorvevoSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public TorvevoConfig(TorvevoAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Writes to the storage passed in, which need not be the one the settings were loaded
        /// from.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.AccessKey = _accessKey.Value;
            _currentSettings.LeadGroupId = _leadGroupId.Value;

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // With no storage, the boxes show default settings.
            if (storage == null) {
                _currentSettings = new TorvevoSettings();
            } else {
                _currentSettings = await TorvevoSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _accessKey.Value = _currentSettings.AccessKey;
            _url.Value = _currentSettings.Url;
            _leadGroupId.Value = _currentSettings.LeadGroupId;
        }

        private void CreateControls()
        {
            _url = new TextBox {
                Label = "URL"
            };

            _accessKey = new TextBox {
                Label = "Access Key",
                IsPassword = true,
            };

            _leadGroupId = new TextBox {
                Label = "Lead Group ID"
            };

            // Clearing first keeps the list at exactly these three controls if CreateControls runs
            // again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]{
                _url, _accessKey, _leadGroupId,
            });
        }
    }
}
