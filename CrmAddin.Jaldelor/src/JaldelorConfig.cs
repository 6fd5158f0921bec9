/*
 * Loads the stored settings into the three text boxes and writes the edited values back. The
 * extension is stored as null when it matches the host owner's number.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Jaldelor
{
    public partial class JaldelorConfig : CrmConfiguration
    {
        public override BaseControl[] Controls => _controls.ToArray();
        private string HostTel => ((JaldelorAddin)Addin).HostTel;

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.Token = _token.Value;
            // ?? binds before ?:, so a null value or one equal to HostTel stores null. With
            // HostTel 201, entering 201 saves null and entering 305 saves 305.
            _currentSettings.Extension = _extensionNumber.Value?.Equals(HostTel) ?? true ? null : _extensionNumber.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new JaldelorSettings();
            }
            else
            {
                _currentSettings = await JaldelorSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            _url.Value = _currentSettings.Url;
            _token.Value = _currentSettings.Token;
            _extensionNumber.Value = _currentSettings.Extension.OrDefaultIfNullOrEmpty(HostTel);
        }

    }

}
