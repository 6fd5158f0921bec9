using System;
using System.Threading.Tasks;

namespace CrmAddins.Telleren
{
    // Reads the bench's settings file (or starts new settings), hands them to the form and stores them.
    internal class TellerenSettingsInput
    {
        private readonly string _fileName;
        private readonly Action<TellerenSettings> _show;
        private TellerenSettings _settings;

        public TellerenSettingsInput(string fileName, Action<TellerenSettings> show)
        {
            _fileName = fileName;
            _show = show;
        }

        public Task<TellerenSettings> GetOrCreateCrmAddinSettingsAsync(string fileName)
        {
            return Task.FromResult(TellerenSettings.Load(fileName ?? _fileName));
        }

        public Task LoadSettingsAsync(TellerenSettings settings)
        {
            _show(_settings = settings);
            return Task.CompletedTask;
        }

        public Task StoreSettingsAsync() => _settings.Save();
    }
}
