/*
 * Settings page for the add-in, with three controls: username, password and a grid of the record
 * types to enable. LoadConfig reads stored settings into the controls and keeps that settings
 * object. SaveConfig copies the control values back into the same object and writes it, so
 * LoadConfig has to run first.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using CrmAddin.ServiceM8.Api;

namespace CrmAddin.ServiceM8
{
    /// <inheritdoc />
    public class ServiceM8Config : CrmConfiguration
    {
        #region Fields
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _username,
                        _password;

        private OptionList _enabledEntityNames;

        private ServiceM8Settings _currentSettings;
        #endregion

        #region Constructors
        /// <inheritdoc />
        public ServiceM8Config(ServiceM8Addin addin) : base(addin)
        {            
            CreateControls();
        }
        #endregion

        #region CrmConfiguration Overrides
        /// <inheritdoc />
        public override BaseControl[] Controls { get { return _controls.ToArray(); } }
        #endregion

        #region Helper methods
        /// <inheritdoc />
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Writes into the object kept by LoadConfig, so settings not shown on the page, such
            // as Version, are saved unchanged.
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            // Selected values are cast with as, so any value that is not a string is stored as
            // null.
            _currentSettings.EnabledRecordTypeNames
                = _enabledEntityNames.SelectedValues
                                     .Select(v => v as string)
                                     .ToArray();

            // SaveTo throws ArgumentNullException for null storage.
            return _currentSettings.SaveTo(storage);
        }

        /// <inheritdoc />
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Null storage gives default settings, matching what the add-in itself uses in that
            // case.
            if (storage == null)
            {
                _currentSettings = new ServiceM8Settings();
            }
            else
            {
                _currentSettings = await ServiceM8Settings.LoadAsync(storage).ConfigureAwait(false);
            }

            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            // Stored settings without a type list show all supported types as selected.
            _enabledEntityNames.SelectedValues
                = _currentSettings.EnabledRecordTypeNames
                  ?? ServiceM8Addin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _username = new TextBox {Label = "Username"};

            _password = new TextBox {Label = "Password", IsPassword = true};

            _enabledEntityNames = new OptionList(ServiceM8Addin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
            // During construction _currentSettings is still null, so every supported type starts
            // selected until LoadConfig runs.
            _enabledEntityNames.SelectedValues
                = _currentSettings?.EnabledRecordTypeNames
                  ?? ServiceM8Addin.SupportedRecordTypeNames;

            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _username,
                _password,
                _enabledEntityNames
            });
        }
        #endregion
    }
}
