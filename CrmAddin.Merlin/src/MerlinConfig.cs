/*
 * Edits the add-in's PostgreSQL connection settings through five text boxes that the constructor
 * creates once; Controls returns a new array of them on each access. LoadConfig must run before
 * SaveConfig. It loads stored settings into _currentSettings, or defaults when no storage is
 * given, and splits the connection string into the boxes. SaveConfig rebuilds the string from the
 * boxes and writes those same settings to the storage passed in.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System.Threading.Tasks;
using Npgsql;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Merlin
{
    public class MerlinConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _host;
        private TextBox _port;
        private TextBox _database;
        private TextBox _user;
        private TextBox _password;
        private MerlinSettings _currentSettings;

        public MerlinConfig(MerlinAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        { 
            var connectionStringBuilder = new NpgsqlConnectionStringBuilder()
            {
                Host = _host.Value,
                Port = int.TryParse(_port.Value, out int portInt) ? portInt : 5432,
                Database = _database.Value,
                Username = _user.Value,
                Password = _password.Value,
            };
            _currentSettings.ConnectionString = connectionStringBuilder.ConnectionString;

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage = null)
        {
            _currentSettings = storage is null ? new MerlinSettings() : await MerlinSettings.LoadAsync(storage).ConfigureAwait(false);

            try
            {
                // If parsing fails, only a warning is logged and the boxes keep their earlier
                // values, on a first load the defaults from CreateControls.
                var connectionStringBuilder = new NpgsqlConnectionStringBuilder(_currentSettings.ConnectionString);
                _host.Value = connectionStringBuilder.Host;
                _port.Value = connectionStringBuilder.Port.ToString();
                _database.Value = connectionStringBuilder.Database;
                _user.Value = connectionStringBuilder.Username;
                _password.Value = connectionStringBuilder.Password;
            }
            catch
            {
                Logger.Warning("An error occurred while parsing the connection string.");
            }
        }

        private void CreateControls()
        {
            var addin = (MerlinAddin)Addin;
            _host = new TextBox() { Label = "Host" };
            // Port and database start with defaults; host, user and password start empty.
            _port = new TextBox() { Label = "Port", Value = "5432" };
            _database = new TextBox() { Label = "Database", Value = "phone" };
            _user = new TextBox() { Label = "Username" };
            _password = new TextBox() { Label = "Password", IsPassword = true, };
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _host,
                _port,
                _database,
                _user,
                _password,
            });
        }
    }
}
