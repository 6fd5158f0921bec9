/*
 * Builds the three-field settings form and moves values between it and storage. The constructor
 * creates the text boxes. LoadConfig fills them from stored or new settings. SaveConfig writes the
 * edited values back onto that same settings object and stores it. The values are saved to
 * storage; the shown code does not push them into the running add-in's Settings, which Load reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Medicom
{
    public class MedicomConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _url;
        private TextBox _apiKey;
        private TextBox _userId;

        /// <summary>
        /// Set only by LoadConfig. SaveConfig dereferences it, so LoadConfig must run first.
        /// </summary>
        private MedicomSettings _currentSettings;

        public MedicomConfig(MedicomAddinBase addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// ToArray hands out a fresh array on each call, so callers cannot change the internal
        /// list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        /// <inheritdoc />
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only these three fields are overwritten. Version, CallTypes and the other loaded
            // values are saved back as they were read.
            _currentSettings.EndpointURL = _url.Value;
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.UserId = _userId.Value;

            // SaveTo throws ArgumentNullException when storage is null.
            return _currentSettings.SaveTo(storage);
        }

        /// <inheritdoc />
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage the form shows the defaults of new settings.
            if (storage == null)
            {
                _currentSettings = new MedicomSettings();
            }
            else
            {
                _currentSettings = await MedicomSettings.LoadAsync(storage).ConfigureAwait(false);
            }


            _url.Value = _currentSettings.EndpointURL;
            _apiKey.Value = _currentSettings.ApiKey;
            _userId.Value = _currentSettings.UserId;
        }

        private void CreateControls()
        {
            var addin = (MedicomAddinBase)Addin;

            _url = new TextBox { Label = "URL" };

            _apiKey = new TextBox { Label = "API key", IsPassword = true };

            _userId = new TextBox { Label = "User Id" };

            _controls.Clear();

            _controls.AddRange(new BaseControl[]
            {
                _url,
                _apiKey,
                _userId,
            });
        }
    }
}
