/*
 * Builds the settings screen for pulling CRM records from an Access database and for opening a
 * matching record in Access. A change to the database, workgroup, user name or password reopens an
 * OLE DB connection and refills the table list. Picking a table writes a SELECT into the query
 * box, and a change to that query reads the result's schema into the column list and the field
 * map. A separate Access application object lists the forms of the pop database. LoadConfig fills
 * the controls from stored settings and SaveConfig writes them back, while the _updatingQuery flag
 * stops the table and query handlers from undoing each other.
 */
namespace CrmAddin.Access
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.OleDb;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using IXRIRIX.Common;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Platform;
	using IXRIRIX.Common.Storage;
	using TextBox = IXRIRIX.Common.CrmAddin.TextBox;
	using Button = IXRIRIX.Common.CrmAddin.Button;

	/// <summary>
	/// Configuration for Access data extract
	/// </summary>
	internal class AccessConfig : CrmConfiguration, IDisposable
	{
		/// <summary>
		/// The array that Controls returns, holding the controls in the order the constructor lists
		/// them.
		/// </summary>
		private readonly BaseControl[] _controls;
		/// <summary>
		/// Column name, type and ordinal of the current query, filled by QueryChanged and saved as
		/// the settings' Columns.
		/// </summary>
		private readonly List<ColumnInfo> _columnInfo = new List<ColumnInfo>();
		private FilePicker _database;
		private FilePicker _workgroup;
		private TextBox _username;
		private TextBox _password;
		private OptionList _table;
		private Button _guessTable;
		private TextBox _query;
		private Button _getSample;
		private Tip _databaseError;
		private readonly FieldMap _fields;
		private FilePicker _popDatabase;
		private OptionButton _popWithForm;
		private OptionButton _popWithProc;
		private Button _getPopForms;
		private OptionList _popForm;
		private TextBox _popIdControl;
		private TextBox _popProc;
		private TextBox _popArgs;
		private Tip _popTip;

		/// <summary>
		/// Replaced each time a connection change finds an existing database file; QueryChanged and
		/// ShowSampleData run against it.
		/// </summary>
		private OleDbConnection _connection;
		private Form _sampleForm;
		private AccessSettings _settings;
		/// <summary>
		/// Late-bound Access application object from AccessAddin.GetAccessApp, reused while the pop
		/// database stays the same and released by CloseAccess.
		/// </summary>
		private dynamic _access;

		/// <inheritdoc />
		public override BaseControl[] Controls => this._controls;

		/// <summary>
		/// Creates an instance of the Access config class
		/// </summary>
		/// <param name="addin">The addin of which this configuration is a part</param>
		public AccessConfig(ICrmAddin addin) : base(addin)
		{
			// Connection controls come first because CreatePopControls copies the database
			// picker's Filter.
			this.CreateConnectionControls();

			this.CreateTableControls();

			this._fields = new FieldMap(FieldMap.Mapping.BuiltInMappings, null);
			// The field map raises GuessMappings to have GuessMaps fill unmapped fields from the
			// query's columns.
			this._fields.GuessMappings += this.GuessMaps;

			this.CreatePopControls();

			this._controls = new BaseControl[] { this._database, this._workgroup, this._username, this._password, this._table, this._guessTable, this._query, this._databaseError, this._getSample, this._fields, this._popDatabase, this._popWithForm, this._popWithProc, this._getPopForms, this._popForm, this._popIdControl, this._popProc, this._popArgs, this._popTip };
		}

		private void CreatePopControls()
		{
			// Reads _database.Filter, so this must run after CreateConnectionControls.
			this._popDatabase = new FilePicker
			{
				Label = "Pop database",
				Filter = this._database.Filter,
			};

			this._getPopForms = new Button { Label = "List forms" };
			this._getPopForms.Clicked += (sender, e) => this.PopulateFormsOfSelectedDatabase();
			this._popForm = new OptionList(Enumerable.Empty<string>()) { Label = "Open form" };
			this._popIdControl = new TextBox { Label = "Id control" };
			this._popWithForm = new OptionButton
			{
				Label = "Pop a form",
				Type = OptionButton.OptionButtonType.Radio,
				Selected = true,
				SubordinateControls = new BaseControl[] { this._getPopForms, this._popForm, this._popIdControl },
			};
			// Keeps the two radio options opposite, but only in this direction: selecting the
			// procedure option never clears the form option, which is why LoadConfig sets both
			// explicitly. This handler reacts to any property change, not only Selected.
			this._popWithForm.PropertyChanged += (sender, e) => this._popWithProc.Selected = !this._popWithForm.Selected;
			this._popProc = new TextBox { Label = "Run procedure" };
			this._popArgs = new TextBox { Label = "Arguments" };
			this._popTip = new Tip { Value = "Separate multiple arguments with commas. Use the format %field name% to pass a field's value" };
			this._popWithProc = new OptionButton
			{
				Label = "Run a procedure",
				Type = OptionButton.OptionButtonType.Radio,
				Selected = false,
				SubordinateControls = new BaseControl[] { this._popProc, this._popArgs, this._popTip },
			};
		}

		[SuppressMessage("Microsoft.Interoperability", "CA1404:CallGCSuppressFinalizeCorrectly", Justification = "Not my code (from stackoverflow)")]
		[SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "Recommended by Microsoft")]
		private void CloseAccess()
		{
			// Quit is called only on a live object; the field is then cleared so SetAccessApp
			// opens a new one.
			if (this._access != null)
			{
				this._access.Quit(0);

				this._access = null;
				// Two rounds of collection and finalization let lingering wrappers around the
				// released application object be finalized now rather than later.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		private void SetAccessApp(string db)
		{
			if (this._access != null)
			{
				// A null current database compares as an empty name, so any named database is
				// treated as different and the old instance is closed.
				if (db.Equals(this._access.CurrentDb()?.Name ?? "", StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				this.CloseAccess();
			}

			this._access = AccessAddin.GetAccessApp(db);
		}

		/// <summary>
		/// Populates the list of forms of the selected database
		/// Uses its own Access instance, to avoid changing to a different database
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known possibility, handled")]
		private void PopulateFormsOfSelectedDatabase()
		{
			try
			{
				// The current text is kept so the same form can be reselected after the list is
				// rebuilt.
				var original = this._popForm.Text;
				this._popForm.Items.Clear();
				// With no pop database the list stays empty and no Access instance is started.
				if (string.IsNullOrEmpty(this._popDatabase.Value)) return;
				this.SetAccessApp(this._popDatabase.Value);
				var access = this._access;

				var forms = access.CurrentProject.AllForms;
				var originalTable = this._table.Text;
				OptionList.ListItem selectedItem = null;
				// With no earlier form, a form whose name contains the table text (case-sensitive)
				// is remembered, and the last match wins: for table "Contacts" and forms
				// "Contacts", "ContactsDetail", "ContactsDetail" is picked. With an earlier form,
				// only an exact match is selected.
				for (var i = 0; i < forms.Count; i++)
				{
					var form = forms[i];
					var newItem = new OptionList.ListItem(form.Name, form.Name, false, this._popForm);
					if (string.IsNullOrEmpty(original))
					{
						if (!string.IsNullOrEmpty(originalTable) && form.Name.Contains(originalTable))
						{
							selectedItem = newItem;
						}
					}
					else if (original.Equals(form.Name))
					{
						newItem.Selected = true;
					}

					this._popForm.Items.Add(newItem);
				}

				// The table-based guess applies only when no exact match was selected.
				if (this._popForm.SelectedIndices.Length == 0 && selectedItem != null)
				{
					selectedItem.Selected = true;
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged, so the list may stay partly filled.
				Logger.Exception(ex);
			}
		}

		private void CreateConnectionControls()
		{
			this._database = new FilePicker
			{
				Label = "Database",
				Filter = "Access databases|*.accdb;*.mdb;*.accdr;*.accdc;*.accde;*.mde;*.ade",
				InitialDirectory = Environment.SpecialFolder.Personal,
			};
			// Only Value changes matter, and nothing happens when the new path equals the open
			// connection's Database property; with no connection the comparison is false, so the
			// first value always reconnects.
			this._database.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(FilePicker.Value))
				{
					if (!this._database.Value.Equals(this._connection?.Database, StringComparison.OrdinalIgnoreCase))
					{
						this.ConnectionPropertyChanged(sender, e);
						// The pop controls are created after this handler, so the check covers a
						// call before they exist. The pop database follows the main database
						// whenever the two differ.
						if (this._popDatabase != null)
						{
							if (!this._database.Value.Equals(this._popDatabase?.Value, StringComparison.OrdinalIgnoreCase))
							{
								this._popDatabase.Value = this._database.Value;
							}
						}
					}
				}
			};
			this._workgroup = new FilePicker
			{
				Label = "Workgroup file",
				Filter = "Workgroup files|*.mdw",
				InitialDirectory = Environment.SpecialFolder.Personal,
			};
			// Each credential change also reconnects, because BuildConnectionString reads every
			// one of these controls.
			this._workgroup.PropertyChanged += this.ConnectionPropertyChanged;
			this._username = new TextBox { Label = "User name" };
			this._username.PropertyChanged += this.ConnectionPropertyChanged;
			this._password = new TextBox { Label = "Password", IsPassword = true };
			this._password.PropertyChanged += this.ConnectionPropertyChanged;
			this._databaseError = new Tip();
		}

		private void CreateTableControls()
		{
			// A combo box, so Text can hold a name that is not in the list.
			this._table = new OptionList(Enumerable.Empty<string>()) { Label = "Table/Query", ListType = OptionList.OptionListType.ComboBox };
			this._table.ItemSelectedChanged += this.TableSelectionChanged;
			this._guessTable = new Button { Label = "Guess" };
			this._guessTable.Clicked += this.GuessTable;
			this._query = new TextBox { Label = "Advanced" };
			this._query.PropertyChanged += this.QueryChanged;
			this._getSample = new Button { Label = "Sample" };
			this._getSample.Clicked += this.ShowSampleData;
		}

		/// <summary>
		/// Selects the first form whose label contains the table name, ignoring case, but only when
		/// no form is selected yet.
		/// </summary>
		private void GuessPopForm(string table)
		{
			if (this._popForm.SelectedIndices.Length == 0 && !string.IsNullOrEmpty(table))
			{
				for (var i = 0; i < this._popForm.Items.Count; i++)
				{
					if (-1 != this._popForm.Items[i].Label.IndexOf(table, StringComparison.OrdinalIgnoreCase))
					{
						this._popForm.Items[i].Selected = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// True while code, not the user, writes the query or table, so QueryChanged keeps the
		/// table text and TableSelectionChanged does not rebuild the query.
		/// </summary>
		private bool _updatingQuery = false;

		/// <summary>
		/// When the query is changed, attempts to build the query, to populate column data, and settings
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known possibility - handled")]
		private void QueryChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// An empty query leaves the column list and any error text as they were.
			if (string.IsNullOrEmpty(this._query.Value)) return;

			try
			{
				if (e.PropertyName.Equals(nameof(TextBox.Value), StringComparison.Ordinal))
				{
					this._databaseError.Value = "";
					// "(none)" is always the first column choice; SaveConfig and GuessMaps treat
					// it as no column.
					this._fields.DatabaseColumns.Clear();
					this._fields.DatabaseColumns.Add("(none)");
					// The ###FILTER### placeholder becomes 1=1 so the query runs unfiltered;
					// SchemaOnly with KeyInfo returns column metadata without reading rows.
					using (var cmd = new OleDbCommand(this._query.Value.Replace("###FILTER###", "1=1"), this._connection))
					using (var rdr = cmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
					{
						// A query typed by the user no longer matches a listed table, so the table
						// text is cleared.
						if (!this._updatingQuery)
						{
							this._table.Text = "";
						}
						this._columnInfo.Clear();
						for (var i = 0; i < rdr.FieldCount; i++)
						{
							// A column whose name or type cannot be read is skipped, so the
							// ordinals in ColumnInfo can have gaps but still match the reader.
							try
							{
								var newColumn = new ColumnInfo(rdr.GetName(i), rdr.GetFieldType(i).FullName, i);
								this._fields.DatabaseColumns.Add(newColumn.ColumnName);

								this._columnInfo.Add(newColumn);
							}
							catch { }
						}
					}
				}
			}
			catch (Exception ex)
			{
				// On failure the field map offers only "(none)" and the tip shows the provider's
				// message.
				this._databaseError.Value = ex.Message;
			}
		}

		/// <summary>
		/// When an item is selected from the table list, build an advanced query
		/// </summary>
		private void TableSelectionChanged(object sender, OptionList.ListItemChangedEventArgs e)
		{
			// Deselection events and events raised while LoadConfig restores the table are
			// ignored.
			if (!e.Item.Selected || this._updatingQuery) return;

			this._updatingQuery = true;
			// A closing bracket in the name is doubled to keep the identifier quoted: table "A]B"
			// gives SELECT * FROM [A]]B]. Setting the query raises QueryChanged while the flag is
			// set, so the table text survives.
			this._query.Value = "SELECT * FROM [" + e.Item.Label.Replace("]", "]]") + "]";
			this._updatingQuery = false;
		}

		/// <summary>
		/// Displays sample data in a pop-up window
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known possibility, handled")]
		private void ShowSampleData(object sender, EventArgs e)
		{
			DataTable table;
			try
			{
				using (var adapter = new OleDbDataAdapter(this._query.Value?.Replace("###FILTER###", "1=1"), this._connection))
				{
					table = new DataTable();
					// Reads at most the first 100 rows, starting at row 0.
					adapter.Fill(0, 100, table);
					// The window is created through UiContext.Execute with the filled table.
					UiContext.Execute(() => this.ShowSampleDataForm(table));
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				this._databaseError.Value = ex.Message;
			}
		}

		/// <summary>
		/// Displays a form with the supplied data in a scrollable grid
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known possibility, handled")]
		private void ShowSampleDataForm(DataTable data)
		{
			try
			{
				// Only one sample window exists at a time; an open one is closed and disposed
				// first.
				if (this._sampleForm?.IsDisposed == false)
				{
					this._sampleForm.Close();
					this._sampleForm.Dispose();
				}
				this._sampleForm = new Form
				{
					Text = data.TableName,
					Icon = SystemIcons.Information,
					StartPosition = FormStartPosition.CenterScreen,
					Size = new Size(600, 400),
				};
				// Handling DataError stops the grid from showing its default error dialog for
				// values it cannot display; the errors are logged instead.
				var grid = new DataGridView { DataSource = new BindingSource { DataSource = data }, Dock = DockStyle.Fill };
				grid.DataError += (sender, e) =>
				{
					e.Cancel = false;
					Logger.Exception(e.Exception);
				};
				this._sampleForm.Controls.Add(grid);
				this._sampleForm.Show();
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				// On failure a half-built window is disposed so the next call starts fresh.
				this._databaseError.Value = "Could not show sample data";
				if (this._sampleForm?.IsDisposed == false)
				{
					this._sampleForm.Close();
					this._sampleForm.Dispose();
				}
			}
		}

		/// <summary>
		/// Attempts to select a table based on a guess of which table is correct
		/// Based on the table name containing Contact, Company or Customer, searching onwards from the current selection
		/// </summary>
		private void GuessTable(object sender, EventArgs e)
		{
			// The search starts after the current selection and wraps round, so repeated clicks
			// cycle through matches. With items Orders, Contacts, Customers and Contacts selected,
			// first is 2 and Customers is chosen; on the next click first is 3, so the second loop
			// picks Contacts.
			var first = this._table.SelectedIndices.Length != 0 ? this._table.SelectedIndices[0] + 1 : 0;
			for (var i = first; i < this._table.Items.Count; i++)
			{
				if (new[] { "CONTACT", "COMPAN", "CUSTOMER" }.Any(t => -1 != this._table.Items[i].Label.IndexOf(t, StringComparison.OrdinalIgnoreCase)))
				{
					this._table.SelectedIndices = new[] { i };
					return;
				}
			}
			// This wrap-around part includes the current selection, so a single match stays
			// selected.
			for (var i = 0; i < first; i++)
			{
				if (new[] { "CONTACT", "COMPAN", "CUSTOMER" }.Any(t => -1 != this._table.Items[i].Label.IndexOf(t, StringComparison.OrdinalIgnoreCase)))
				{
					this._table.SelectedIndices = new[] { i };
					return;
				}
			}
		}

		/// <summary>
		/// When the connection has changed, connect to test that it works,
		/// and list the available tables, keeping the selected value
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known possibility, handled")]
		private void ConnectionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				// Picker and text box changes both report the property as "Value".
				if (e.PropertyName.Equals(nameof(TextBox.Value), StringComparison.Ordinal))
				{
					this._databaseError.Value = "";
					// With no existing file, nothing happens and any earlier connection stays
					// open.
					if (File.Exists(this._database.Value))
					{
						// The old connection is disposed before it is replaced.
						if (this._connection != null) this._connection.Dispose();
						this._connection = new OleDbConnection(this.BuildConnectionString());
						this._connection.Open();
						this.ListTables();
					}
				}
			}
			catch (Exception ex)
			{
				this._databaseError.Value = ex.Message;
			}
		}

		/// <summary>
		/// Lists available tables retrieved from Access's schema for use in suggestions of tables to the user
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known possibility, handled")]
		private void ListTables()
		{
			try
			{
				this._databaseError.Value = "";
				var tables = new List<string>();
				// Tables, pass-through tables and views are listed; other table types are left
				// out, and rows with missing or non-string values are skipped.
				using (var schema = this._connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null))
				{
					foreach (DataRow row in schema.Rows)
					{
						try
						{
							var type = (string)row["TABLE_TYPE"];
							if (new[] { "TABLE", "PASS-THROUGH", "VIEW" }.Contains(type))
							{
								tables.Add((string)row["TABLE_NAME"]);
							}
						}
						catch { }
					}
				}
				// Procedures are added only when the name lacks "~sq_" and PROCEDURE_TYPE equals
				// 2.
				using (var schema = this._connection.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures, null))
				{
					foreach (DataRow row in schema.Rows)
					{
						try
						{
							var name = (string)row["PROCEDURE_NAME"];
							if (-1 == name.IndexOf("~sq_", StringComparison.Ordinal))
							{
								if (Convert.ToInt32(row["PROCEDURE_TYPE"]) == 2)
								{
									tables.Add(name);
								}
							}
						}
						catch { }
					}
				}

				// The earlier value is reselected when a listed name matches it, ignoring case.
				var existing = this._table.Value as string;
				this._table.Items.Clear();
				foreach (var table in tables)
				{
					this._table.Items.Add(new OptionList.ListItem(table, table, table.Equals(existing ?? "", StringComparison.OrdinalIgnoreCase), this._table));
				}
			}
			catch (Exception ex)
			{
				this._databaseError.Value = ex.Message;
			}
		}

		/// <summary>
		/// Builds a connection string from the various controls
		/// </summary>
		private string BuildConnectionString()
		{
			// An empty database gives an empty string, which produces a connection that cannot
			// open.
			if (string.IsNullOrEmpty(this._database.Value)) return "";
			var builder = new OleDbConnectionStringBuilder
			{
				Provider = "Microsoft.ACE.OLEDB.12.0",
				DataSource = this._database.Value
			};
			// With a workgroup file the credentials are user-level User Id and Password; without
			// one the password is a database password and the user name is dropped. LoadConfig
			// reads them back the same way.
			if (!string.IsNullOrEmpty(this._workgroup.Value))
			{
				builder.Add("Jet OLEDB:System Database", this._workgroup.Value);
				if (!string.IsNullOrEmpty(this._username.Value))
				{
					builder.Add("User Id", this._username.Value);
				}
				if (!string.IsNullOrEmpty(this._password.Value))
				{
					builder.Add("Password", this._password.Value);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(this._password.Value))
				{
					builder.Add("Jet OLEDB:Database Password", this._password.Value);
				}
			}
			return builder.ConnectionString;
		}

		/// <inheritdoc />
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// ConfigureAwait(true) resumes on the captured context, since everything after this
			// sets control values.
			this._settings = await AccessSettings.LoadAsync(storage).ConfigureAwait(true);
			var connectionSettings = new OleDbConnectionStringBuilder(this._settings.ConnectionString);

			// A missing or non-string value becomes an empty string.
			connectionSettings.TryGetValue("Jet OLEDB:System Database", out var workgroup);
			this._workgroup.Value = workgroup as string ?? "";
			if (string.IsNullOrEmpty(this._workgroup.Value))
			{
				this._username.Value = "";
				connectionSettings.TryGetValue("Jet OLEDB:Database Password", out var password);
				this._password.Value = password as string ?? "";
			}
			else
			{
				connectionSettings.TryGetValue("User Id", out var username);
				this._username.Value = username as string ?? "";
				connectionSettings.TryGetValue("Password", out var password);
				this._password.Value = password as string ?? "";
			}

			// The database is set after the credentials, so the reconnect it triggers uses the
			// loaded workgroup and password.
			this._database.Value = connectionSettings.DataSource;
			// The flag keeps QueryChanged from clearing the table text and stops
			// TableSelectionChanged from overwriting the saved query.
			this._updatingQuery = true;
			this._query.Value = this._settings.Query;
			this._table.Value = this._settings.Table;
			this._updatingQuery = false;

			// Saved mappings are merged by descriptor name: known descriptors take the saved type
			// and column, and unknown ones are appended.
			if (this._settings.Mappings != null)
			{
				foreach (var map in this._settings.Mappings)
				{
					var existing = this._fields.Mappings.FirstOrDefault(m => m.DescriptorName == map.DescriptorName);
					if (existing == null)
					{
						this._fields.Mappings.Add(map);
					}
					else
					{
						existing.DescriptorTypeName = map.DescriptorTypeName;
						existing.ColumnName = map.ColumnName;
					}
				}
			}

			// An empty saved value leaves the pop database copied from the main database.
			if (!string.IsNullOrEmpty(this._settings.PopDatabase))
			{
				this._popDatabase.Value = this._settings.PopDatabase;
			}

			// A saved form name chooses form mode; otherwise procedure mode is used. A form not
			// yet listed is added as a selected item.
			if (!string.IsNullOrEmpty(this._settings.PopForm))
			{
				this._popWithForm.Selected = true;
				this._popWithProc.Selected = false;
				var listItem = this._popForm.Items.FirstOrDefault(li => this._settings.PopForm.Equals(li.Label, StringComparison.OrdinalIgnoreCase));
				if (listItem != null)
				{
					// The selection is cleared first so only the saved form ends up selected.
					this._popForm.SelectedIndices = Array.Empty<int>();
					listItem.Selected = true;
				}
				else
				{
					this._popForm.Items.Add(new OptionList.ListItem(this._settings.PopForm, this._settings.PopForm, true, this._popForm));
				}
				this._popIdControl.Value = this._settings.PopControl;
			}
			else
			{
				this._popWithProc.Selected = true;
				this._popWithForm.Selected = false;
				this._popProc.Value = this._settings.PopProcedure;
				this._popArgs.Value = this._settings.PopParameters;
			}
		}

		/// <inheritdoc />
		public override async Task SaveConfig(IKeyValueStorage storage)
		{
			// Writes into the object LoadConfig created, so LoadConfig must run first.
			this._settings.ConnectionString = this.BuildConnectionString();
			// Only mappings tied to a real column are saved.
			this._settings.Mappings = this._fields.Mappings.Where(m => !string.IsNullOrEmpty(m.ColumnName) && !"(none)".Equals(m.ColumnName, StringComparison.Ordinal)).ToArray();
			this._settings.Columns = this._columnInfo.ToArray();
			this._settings.Query = this._query.Value;
			this._settings.Table = this._table.Text;
			this._settings.PopDatabase = this._popDatabase.Value;
			// The inactive mode's fields are blanked, because LoadConfig chooses the mode from
			// whether PopForm is empty.
			if (this._popWithForm.Selected)
			{
				this._settings.PopForm = (string)this._popForm.Value;
				this._settings.PopControl = this._popIdControl.Value;
				this._settings.PopProcedure = "";
				this._settings.PopParameters = "";
			}
			else
			{
				this._settings.PopForm = "";
				this._settings.PopControl = "";
				this._settings.PopProcedure = this._popProc.Value;
				this._settings.PopParameters = this._popArgs.Value;
			}

			await this._settings.SaveTo(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Attempts to automatically guess the field type mapping of a crm field based on the column name, based on well known crm field names
		/// </summary>
		private static FieldWellKnownName GuessFieldType(string columnName)
		{
			// Spaces are removed first, so "Company Name" becomes "CompanyName" and can contain an
			// enum value's name.
			columnName = columnName.Replace(" ", "");
			foreach (FieldWellKnownName wk in Enum.GetValues(typeof(FieldWellKnownName)))
			{
				if (-1 != columnName.IndexOf(wk.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					return wk;
				}
			}
			// Only a column named exactly "Company" maps here.
			if (columnName.Equals("Company", StringComparison.OrdinalIgnoreCase))
			{
				return FieldWellKnownName.CompanyName;
			}
			if (new[] { "Contact", "Name" }.Any(s => -1 != columnName.IndexOf(s, StringComparison.OrdinalIgnoreCase)))
			{
				return FieldWellKnownName.ContactName;
			}
			if (new[] { "Tel", "Cell", "Mobile", "Fax", "Phone" }.Any(s => -1 != columnName.IndexOf(s, StringComparison.OrdinalIgnoreCase)))
			{
				return FieldWellKnownName.Phone;
			}
			if (new[] { "Web", "Url", "HomePage", "Www" }.Any(s => -1 != columnName.IndexOf(s, StringComparison.OrdinalIgnoreCase)))
			{
				return FieldWellKnownName.Website;
			}
			if (new[] { "Photo", "Image", "Logo", "Thumbnail", "Icon" }.Any(s => -1 != columnName.IndexOf(s, StringComparison.OrdinalIgnoreCase)))
			{
				return FieldWellKnownName.Picture;
			}
			return FieldWellKnownName.Custom;
		}

		/// <summary>
		/// Attempts to guess the CRM field type of each unmapped field in the list of columns of the query
		/// </summary>
		private void GuessMaps(object sender, EventArgs e)
		{
			// A lazy query that TryMapBuiltInField runs again on each call, so a descriptor filled
			// earlier in the loop is no longer offered. A mapping counts as unmapped when its
			// column is empty, "(none)" or missing from the current columns.
			var unmappedFields = this._fields.Mappings.Where(m => string.IsNullOrEmpty(m.ColumnName) || "(none)".Equals(m.ColumnName, StringComparison.Ordinal) || !this._fields.DatabaseColumns.Contains(m.ColumnName, StringComparer.OrdinalIgnoreCase));
			// Only columns that no mapping already uses, ignoring case, are guessed.
			foreach (var attribute in this._fields.DatabaseColumns.Where(c => !this._fields.Mappings.Any(m => c.Equals(m.ColumnName, StringComparison.OrdinalIgnoreCase))))
			{
				if (new[] { "Id" }.Contains(attribute, StringComparer.OrdinalIgnoreCase))
				{
					TryMapBuiltInField(unmappedFields, "Id", attribute);
					continue;
				}
				var wellKnownName = GuessFieldType(attribute);
				switch (wellKnownName)
				{
					// Unrecognised columns stay unmapped.
					case FieldWellKnownName.Custom:
						continue;
					case FieldWellKnownName.Phone:
						// The built-in Phone descriptor takes the first phone column; each later
						// one gets its own Phone mapping named after the column.
						if (!TryMapBuiltInField(unmappedFields, "Phone", attribute))
						{
							this._fields.Mappings.Add(new FieldMap.Mapping { ColumnName = attribute, DescriptorName = attribute, DescriptorTypeName = "Phone" });
						}
						continue;
					case FieldWellKnownName.ContactName:
					case FieldWellKnownName.CompanyName:
					case FieldWellKnownName.AccountNumber:
					case FieldWellKnownName.Picture:
					case FieldWellKnownName.Notes:
						// The regex splits camel case, so CompanyName becomes "Company Name" to
						// match the built-in descriptor. No new mapping is added when that
						// descriptor is already filled.
						TryMapBuiltInField(unmappedFields, Regex.Replace(wellKnownName.ToString(), @"([a-z])([A-Z])", "$1 $2", RegexOptions.Compiled), attribute);
						continue;
				}
				// Other recognised types become new mappings whose type name is the spaced enum
				// name.
				this._fields.Mappings.Add(new FieldMap.Mapping { ColumnName = attribute, DescriptorName = attribute, DescriptorTypeName = Regex.Replace(wellKnownName.ToString(), @"([a-z])([A-Z])", "$1 $2", RegexOptions.Compiled) });
			}

			// Walks backwards so RemoveAt does not shift items not yet checked; custom mappings
			// left without a column are dropped.
			for (var i = this._fields.Mappings.Count - 1; i >= 0; i--)
			{
				if (this._fields.Mappings[i].Custom)
				{
					if (string.IsNullOrEmpty(this._fields.Mappings[i].ColumnName) || "(none)".Equals(this._fields.Mappings[i].ColumnName, StringComparison.Ordinal))
					{
						this._fields.Mappings.RemoveAt(i);
					}
				}
			}
		}


		private static bool TryMapBuiltInField(IEnumerable<FieldMap.Mapping> unmappedFields, string fieldName, string columnName)
		{
			// Descriptor names are compared exactly; the first match takes the column and the
			// result reports whether one was found.
			var result = unmappedFields.FirstOrDefault(umf => umf.DescriptorName.Equals(fieldName, StringComparison.Ordinal));
			if (result != null)
			{
				result.ColumnName = columnName;
			}
			return result != null;
		}

		#region IDisposable

		private bool disposedValue;

		/// <inheritdoc />
		protected virtual void Dispose(bool disposing)
		{
			// Guarded so repeated Dispose calls release nothing twice.
			if (!this.disposedValue)
			{
				if (disposing)
				{
					this._connection?.Dispose();
					this._connection = null;
					this.CloseAccess();
					// A window that is missing or already disposed is skipped.
					if (!(this._sampleForm?.IsDisposed ?? true))
					{
						this._sampleForm?.Dispose();
					}
					this._sampleForm = null;
				}

				this.disposedValue = true;
			}
		}

		/// <inheritdoc />
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
