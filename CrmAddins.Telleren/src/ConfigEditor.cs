using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Common.Storage;

namespace CrmAddins.Telleren
{
    // Lists the stored values of an add-in instance as key/value rows; OK writes changed values back.
    public class ConfigEditor : Form
    {
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        private IKeyValueStorage _storage;

        public ConfigEditor()
        {
            _grid.Columns.Add("Key", "Key");
            _grid.Columns.Add("Value", "Value");
            _grid.Columns[0].ReadOnly = true;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { _grid, ok });
            Text = "Stored configuration";
            FormClosing += async (s, e) =>
            {
                if (DialogResult == DialogResult.OK)
                {
                    await SaveAsync().ConfigureAwait(true);
                }
            };
        }

        public async Task SetStorageAsync(IKeyValueStorage storage)
        {
            _storage = storage;
            _grid.Rows.Clear();
            foreach (var key in (await storage.GetAllKeys().ConfigureAwait(true)).OrderBy(k => k))
            {
                _grid.Rows.Add(key, await storage.GetString(key).ConfigureAwait(true));
            }
        }

        public async Task SaveAsync()
        {
            foreach (DataGridViewRow row in _grid.Rows)
            {
                await _storage.SetString((string)row.Cells[0].Value, (string)row.Cells[1].Value ?? string.Empty).ConfigureAwait(true);
            }
        }
    }
}
