/*
 * A Windows Forms test harness that discovers CRM addins, creates one instance of a chosen addin
 * class, loads it, and exposes its features through tabs. Picking an entry in comboBoxAddin sets
 * the assembly path, and that change refills the class list. Picking a class unloads any current
 * addin and lists the saved instances for that class from settings. Create must run before Load:
 * Create assigns the shared _addin field, and Load reads it. Load then enables the search, cursor,
 * modify and related tabs according to the feature interfaces the instance implements.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Device.Demo;
using DeviceTestCommon.Controls;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Windows.Controls;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.Common.Windows.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Utilities;
using IXRIRIX.Presentation.Windows.Presenters;
using CrmAddin.Legacy;
using IXRIRIX.Localization;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;

namespace CrmAddins.Telleren
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Gives each loaded addin its key/value storage, keyed by the addin's Id in
        /// ButtonLoad_Click, in an "Integrator" folder under the user's temp path.
        /// </summary>
        private readonly IKeyValueStorageFactory _keyValueStorageFactory = new FileKeyValueStorageFactory(Path.Combine(Path.GetTempPath(), "Integrator"));

        private readonly ConcurrentDictionary<string, SearchResult> _searchItems = new ConcurrentDictionary<string, SearchResult>();

        /// <summary>
        /// Disposed together with _webServerCanceller in MainForm_Disposed; either may still be
        /// null at that point.
        /// </summary>
        private CancellationTokenSource _cancelCache;

        private CancellationTokenSource _webServerCanceller;

        /// <summary>
        /// The single current addin instance, or null when none exists. CreateAddinButton_Click
        /// assigns it, ButtonLoad_Click reads it, and UnloadExistingAsync disposes and clears it.
        /// </summary>
        private ICrmAddin _addin;

        /// <summary>
        /// Indexed by addin class name to get an AddinInfo, which in turn is indexed by instance id
        /// to get that instance's saved configuration.
        /// </summary>
        private TellerenSettings settings;

        private UcSession _ucSession;

        /// <summary>
        /// Passed to every addin constructor; its Area is replaced on each create from the
        /// telephone number chosen in MyTelComboBox.
        /// </summary>
        private DemoAddinHost _addinHost;

        private DemoDevice _demo;

        /// <summary>
        /// Offered to the best-matching constructor of non-legacy addins only; legacy addins never
        /// receive it.
        /// </summary>
        private IWebServerExtensibility _webServer;

        /// <summary>
        /// Receives output from both Logger and DataLogger and shows it in logDataGridView.
        /// </summary>
        private readonly DataGridViewLoggerTarget _logTarget;

        private TreeNode[] _searchResults = Array.Empty<TreeNode>();

        private int _searchIndex;

        private CancellationTokenSource _cancelSearch;

        private TreeNode _lastRoot;

        /// <summary>
        /// Starts with one entry that maps the empty key to an empty value.
        /// </summary>
        private readonly Dictionary<string, string> _cachedFeatures = new Dictionary<string, string>()
        {
            [string.Empty] = string.Empty
        };

        /// <summary>
        /// Designer-generated controls and the component container; InitializeComponent creates and
        /// arranges them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label lblWait;
        private Label label17;
        private Label label16;
        private Label label15;
        private Label label13;
        private Label label12;
        private Label label11;
        private Label label10;
        private Button buttonUnload;
        private Button CreateAddinButton;
        private Button buttonConfigNew;
        private Button buttonBrowse;
        private TextBox textBoxAssembly;
        private Button buttonLoad;
        private ComboBox SelectedAddinClassComboBox;
        private PictureBox pictureBoxPicture;
        private OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Timer timer1;
        private Panel panel1;
        private SplitContainer splitContainer1;
        private ObjectTreeView LogTreeView;
        private DataGridView logDataGridView;
        private ComboBox SelectedInstanceComboBox;
        private ComboBoxEx comboBoxAddin;
        private TabControl tabControl1;
        private TabPage tabPageSearch;
        private CheckBox newSearchCheckBox;
        private Label label8;
        private TextBox textBoxContactId;
        private Label label1;
        private TextBox textBoxFindEmail;
        private Label label6;
        private Label label4;
        private Label label3;
        private TextBox textBoxFindWho;
        private TextBox textBoxFindLimit;
        private TextBox textBoxFindTel;
        private Button buttonSearch;
        private TabPage tabPageModify;
        private ComboBox comboBoxNewContactType;
        private Label label19;
        private Button ButtonNewContact;
        private TabPage tabPageCursor;
        private TabPage tabPageHttp;
        private Button buttonClearCache;
        private Button buttonCacheCancel;
        private Button buttonCache;
        private Button buttonHttpStop;
        private Button buttonHttpListen;
        private TextBox textBoxHttpPrefix;
        private Label label7;
        private TabPage tabPageTelephony;
        private Button buttonLoadDemoDevice;
        private Button buttonShowCallControls;
        private CallControl callControl1;
        private CheckBox checkBoxPictures;
        private TextBox textBoxOffset;
        private Label label2;
        private Label labelCursorProgress;
        private NumericUpDown numericUpDownCursorMaxPageSize;
        private CheckBox CacheFromBeginningCheckBox;
        private Label label5;
        private Label label21;
        private TextBox textBoxFindWhat;
        private Label label20;
        private TextBox textBoxFindWhere;
        private Label label22;
        private TextBox MyExtnTextBox;
        private TabPage tabPageRelated;
        private NumericUpDown numericUpDownRelatedDataCount;
        private Label label27;
        private NumericUpDown numericUpDownRelatedDataOffset;
        private Label label28;
        private Label label31;
        private TextBox textBoxRelatedEmail;
        private Button SearchRelatedDataButton;
        private DateTimePicker DateTimePickerRelFrom;
        private DateTimePicker DateTimePickerRelTo;
        private Label label29;
        private Label label14;
        private Label label23;
        private ComboBox MyTelComboBox;
        private Button StressButton;
        private TabPage tabPageRecord;
        private RoundedLabel SelectedRecordLabel;
        private CheckedListBox SearchRelatedDataTypesCheckedListBox;
        private Label label24;
        private GroupBox ActionsGroupBox;
        private RoundedLabel SelectedActionLabel;
        private Button buttonDoAction;
        private Button buttonGetActions;
        private GroupBox RelatedGroupBox;
        private Button GetRelatedDataButton;
        private Label label32;
        private Label label33;
        private CheckedListBox GetRelatedDataTypesCheckedListBox;
        private NumericUpDown OffsetNud;
        private NumericUpDown CountNud;
        private Label label9;
        private GroupBox ModifyGroupBox;
        private Button buttonDelete;
        private Button buttonUpdate;
        private Button DeleteInstanceConfigButton;
        private ContextMenuStrip LogOptionsContextMenuStrip;
        private ToolStripMenuItem TraceMenuItem;
        private ToolStripMenuItem DebugMenuItem;
        private ToolStripMenuItem InfoMenuItem;
        private ToolStripMenuItem WarningMenuItem;
        private ToolStripMenuItem ErrorMenuItem;
        private ToolStripMenuItem HttpInMenuItem;
        private ToolStripMenuItem HttpOutMenuItem;
        private Button TestButton;
        private ToolStrip toolStrip1;
        private ToolStripButton AutoScrollToolStripButton;
        private Button UpdateSecurityProtocolButton;
        private CheckedListBox SecurityProtocolCheckedListBox;
        private CheckBox ValidateCertsCheckBox;
        private Label label25;
        private CheckBox CursorFeatureCheckBox;
        private CheckBox RelatedFeatureCheckBox;
        private CheckBox EventsAddinCheckBox;
        private CheckBox PopFeatureCheckBox;
        private CheckBox ModifyFeatureCheckBox;
        private CheckBox ActivityFeatureCheckBox;
        private CheckBox LiveFeatureCheckBox;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripTextBox SearchToolStripTextBox;
        private PictureBox IconPictureBox;
        private Label labelCursorBreakdown;
        private Button EditConfigButton;

        public MainForm()
        {
            // Must run first, because the log target below wraps logDataGridView and the later
            // lines configure combo boxes created here.
            InitializeComponent();
            Disposed += MainForm_Disposed;
            UcEnvironment.Verbose = true;

            // Starts at Trace, so every level is shown until the level menu items change it.
            _logTarget = new DataGridViewLoggerTarget(this.logDataGridView) { CurrentLevel = LogLevel.Trace, AutoScroll = true };
            Logger.AddTarget(_logTarget);
            DataLogger.AddTarget(_logTarget);
            UiContext.Initialize();
            OAuthProvider.Initialize(new WindowsOAuthProvider());

            // Kept disabled with "Loading" as its text until the discovered addins are put into
            // it.
            comboBoxAddin.Enabled = false;
            comboBoxAddin.Text = "Loading";
            // Selects the first telephone entry; this throws if the combo box was designed with no
            // items.
            MyTelComboBox.SelectedIndex = 0;
        }

        private void MainForm_Disposed(object sender, EventArgs e)
        {
            _cancelCache?.Dispose();
            _webServerCanceller?.Dispose();
        }

        /// <summary>
        /// Disables only the four feature tabs; the HTTP, telephony and record tabs are left as
        /// they are.
        /// </summary>
        void DisableTabs()
        {
            foreach (var tabPage in new[] { tabPageCursor, tabPageModify, tabPageSearch, tabPageRelated })
            {
                tabPage.Enabled = false;
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            DisableTabs();
            // Sets the default related-data window to 30 days either side of the current UTC time.
            DateTimePickerRelFrom.Value = DateTime.UtcNow.AddDays(-30);
            DateTimePickerRelTo.Value = DateTime.UtcNow.AddDays(30);

            foreach (SecurityProtocolType p in Enum.GetValues(typeof(SecurityProtocolType)))
            {
                // Ticks each protocol the process currently allows. A member whose value is zero,
                // such as SystemDefault where defined, is always ticked, because HasFlag(0) is
                // true for any value.
                SecurityProtocolCheckedListBox.Items.Add(p, ServicePointManager.SecurityProtocol.HasFlag(p));
            }
        }

        /// <summary>
        /// Times the legacy enumeration and the TypeEnumerator2 enumeration separately and logs
        /// each duration. Non-legacy addins are sorted by description and placed before the legacy
        /// ones. If either stage throws, the exception is logged and an empty array is returned, so
        /// results from the legacy stage are dropped too.
        /// </summary>
        private static CrmAddinInfo[] DiscoverAddins()
        {
            try
            {
                var sw = Stopwatch.StartNew();
                var legadonkies = CrmAddin.Legacy.WindowsLegacyClient.EnumerateAddinsSync();
                sw.Stop();
                Logger.Info($"Legacy addins enumeration took: {sw.Elapsed}.");
                sw.Restart();
                TypeEnumerator2.Initialize();
                var venuses = TypeEnumerator2.CrmAddins.Select(s => s.Info).OrderBy(a => a.GetDescription()).AsEnumerable();
                sw.Stop();
                Logger.Info($"Venus addins enumeration took: {sw.Elapsed}.");
                return venuses.Concat(legadonkies).ToArray();
            }
            catch (Exception err)
            {
                Logger.Exception(err);
            }

            return Array.Empty<CrmAddinInfo>();
        }

        private void ComboBoxAddin_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (comboBoxAddin.SelectedItem == null)
                {
                    return;
                }

                // Confirms that the selected item is one of the CrmAddinInfo entries in AllItems,
                // compared with ==; otherwise the handler does nothing.
                CrmAddinInfo selected = comboBoxAddin.AllItems.Cast<CrmAddinInfo>().FirstOrDefault(itm => itm == comboBoxAddin.SelectedItem);

                if (selected == null)
                {
                    return;
                }

                // Setting textBoxAssembly.Text raises TextBoxAssembly_TextChanged synchronously,
                // which refills the class list before the FindStringExact calls run. WinForms
                // raises that event only when the text actually changes.
                if (!selected.Type.IsLegacy)
                {
                    textBoxAssembly.Text = selected.Type.AssemblyLocation;
                    SelectedAddinClassComboBox.SelectedIndex = SelectedAddinClassComboBox.FindStringExact(selected.Type.TypeFullName);
                }
                else
                {
                    textBoxAssembly.Text = typeof(LegacyAddin).Assembly.Location;
                }

                // Runs for both kinds of addin. If the name is missing, the result is -1 and the
                // selection is cleared. A changed index raises
                // SelectedAddinClassComboBox_SelectedIndexChanged, which unloads any current
                // addin.
                SelectedAddinClassComboBox.SelectedIndex = SelectedAddinClassComboBox.FindStringExact(selected.Type.TypeFullName);

                SelectFeatures(selected);
                // Uses the first icon image's bytes. When there are none, the previous icon stays
                // on screen.
                var rawImage = selected.IconSet.Images.FirstOrDefault()?.Image?.Buffer ?? Array.Empty<byte>();
                if (rawImage.Length > 0)
                {
                    // The MemoryStream is not disposed, because GDI+ needs the stream to stay open
                    // for as long as the Image is in use.
                    IconPictureBox.Image = Image.FromStream(new MemoryStream(rawImage));
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.ToString());
            }
        }

        /// <summary>
        /// Reads a positional feature string where each of the first seven characters toggles one
        /// check box. For example, "CL-M-ER" ticks Cursor, Live, Modify, Events and Related and
        /// clears Activity and Pop. A string shorter than seven characters throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void SelectFeatures(CrmAddinInfo addinInfo)
        {
            string features = GetOrAddFeatures(addinInfo);

            CursorFeatureCheckBox.Checked = features[0] == 'C';
            LiveFeatureCheckBox.Checked = features[1] == 'L';
            ActivityFeatureCheckBox.Checked = features[2] == 'A';
            ModifyFeatureCheckBox.Checked = features[3] == 'M';
            PopFeatureCheckBox.Checked = features[4] == 'P';
            EventsAddinCheckBox.Checked = features[5] == 'E';
            RelatedFeatureCheckBox.Checked = features[6] == 'R';

        }

        /// <summary>
        /// Assembly selected in UI has changed: discover addins in new assembly location.
        /// </summary>
        private void TextBoxAssembly_TextChanged(object sender, EventArgs e)
        {
            // The comparison ignores case. For the legacy host assembly, the class list is built
            // from the legacy entries already discovered in comboBoxAddin rather than by
            // reflection.
            if (textBoxAssembly.Text.Equals(typeof(LegacyAddin).Assembly.Location, StringComparison.OrdinalIgnoreCase))
            {
                SelectedAddinClassComboBox.Items.Clear();
                Text = "CRM Addins Test App - " + typeof(LegacyAddin).FullName;
                SelectedAddinClassComboBox.Items.AddRange(
                    comboBoxAddin.AllItems.Select(i => i as CrmAddinInfo)
                        .Where(i => i.Type.IsLegacy)
                        .Select(l => l.Type.TypeFullName)
                        .ToArray());
            }
            else if (File.Exists(textBoxAssembly.Text))
            {
                SelectedAddinClassComboBox.Items.Clear();
                LogEvent("Loading assembly '" + textBoxAssembly.Text + "'...");
                Assembly assembly = Assembly.LoadFile(textBoxAssembly.Text);
                Text = "CRM Addins Test App - " + assembly.FullName;
                // Changes the process-wide working directory to the addin's folder, so relative
                // paths the addin uses resolve there.
                Environment.CurrentDirectory = Path.GetDirectoryName(textBoxAssembly.Text);
                LogEvent("Getting types from assembly '" + textBoxAssembly.Text + "'...");
                // IsSubclassOf matches direct and indirect subclasses of CrmAddinBase, but not
                // CrmAddinBase itself. If the path is neither the legacy assembly nor an existing
                // file, the class list is left unchanged.
                SelectedAddinClassComboBox.Items.AddRange(
                    assembly.GetExportedTypes()
                        .Where(t => t.IsSubclassOf(typeof(CrmAddinBase)))
                        .Select(t => t.FullName)
                        .ToArray());
            }
        }

        private void SelectedAddinClassComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // UnloadExisting is async void and returns at its first await. The rest of this
            // handler can therefore run before the old addin has finished unloading.
            UnloadExisting();

            if (-1 != SelectedAddinClassComboBox.SelectedIndex)
            {
                SelectedInstanceComboBox.Items.Clear();
                // Index 0 is always the placeholder; CreateAddinButton_Click treats index 0 as a
                // request for a new GUID instance id.
                SelectedInstanceComboBox.Items.Add("(New instance)");
                SelectedInstanceComboBox.SelectedIndex = 0;
                AddinInfo addinSettings = settings[SelectedAddinClassComboBox.Text];
                if (addinSettings.Instances.Count > 0)
                {
                    SelectedInstanceComboBox.Items.AddRange(addinSettings.Instances.ToArray());
                    if (!string.IsNullOrEmpty(addinSettings.LastInstanceId))
                    {
                        // FindStringExact matches on the items' displayed text; no match gives -1,
                        // which leaves no instance selected.
                        SelectedInstanceComboBox.SelectedIndex = SelectedInstanceComboBox.FindStringExact(addinSettings.LastInstanceId);
                    }
                }
                CreateAddinButton.Enabled = SelectedInstanceComboBox.Enabled = TestButton.Enabled = true;
            }
        }

        private void LogEvent(string log, object data = null)
        {
            // Calls from a non-UI thread are queued with BeginInvoke, so the caller returns before
            // the node is added to the tree.
            if (LogTreeView.InvokeRequired)
            {
                LogTreeView.BeginInvoke(new Action(() =>
                {
                    LogEvent(log, data);
                }));

                return;
            }

            LogTreeView.AddObjectNode(log, data, null);
        }

        /// <summary>
        /// Lets synchronous event handlers start an unload without awaiting it.
        /// </summary>
        private async void UnloadExisting()
        {
            await UnloadExistingAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Runs the loader's Unload on the thread pool and resumes on the UI thread, because
        /// ConfigureAwait(true) is needed for the control updates that follow. An unload failure is
        /// only logged: the instance is still disposed and _addin becomes null. The UI reset runs
        /// even when no addin was loaded.
        /// </summary>
        private async Task UnloadExistingAsync()
        {
            if (_addin != null)
            {
                try
                {
                    LogEvent("Unloading addin...");
                    Stopwatch timer = Stopwatch.StartNew();
                    await Task.Run(() => Domain.Instance.Loader.Unload(_addin)).ConfigureAwait(true);
                    LogEvent("Unloaded existing addin in " + timer.Elapsed);
                }
                catch (Exception err)
                {
                    LogEvent("UNLOAD FAILED", err);
                }

                (_addin as IDisposable)?.Dispose();
                _addin = null;
            }

            DisableTabs();
            buttonConfigNew.Enabled = buttonUnload.Enabled = buttonLoad.Enabled = false;
            CreateAddinButton.Enabled = SelectedInstanceComboBox.Enabled = MyTelComboBox.Enabled = SelectedAddinClassComboBox.Enabled = true;
        }

        private async void CreateAddinButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The existing instance is fully unloaded, and its UI updates applied, before
                // creation continues below.
                await UnloadExistingAsync().ConfigureAwait(true);
                // Locks the selectors while creation runs; the catch block unlocks them again if
                // it fails.
                CreateAddinButton.Enabled = SelectedInstanceComboBox.Enabled = MyTelComboBox.Enabled = SelectedAddinClassComboBox.Enabled = false;
                string instanceId = SelectedInstanceComboBox.Text;
                AddinInfo addinSettings = settings[SelectedAddinClassComboBox.Text];
                // The placeholder row means a new instance. A fresh GUID becomes its id, and
                // addinSettings[instanceId] provides the entry that is added to and selected in
                // the list.
                if (0 == SelectedInstanceComboBox.SelectedIndex)
                {
                    instanceId = Guid.NewGuid().ToString();
                    SelectedInstanceComboBox.SelectedIndex = SelectedInstanceComboBox.Items.Add(addinSettings[instanceId]);
                }
                settings.LastAddinId = SelectedAddinClassComboBox.Text;
                addinSettings.LastInstanceId = instanceId;
                // Ticked when this instance has not cached yet, so its first cache run starts from
                // the beginning.
                CacheFromBeginningCheckBox.Checked = !addinSettings[instanceId].HasCached;
                // Settings are saved before the addin is built, so the last class and instance are
                // kept even if creation fails.
                await settings.Save().ConfigureAwait(true);
                Stopwatch timer = Stopwatch.StartNew();
                _addinHost.Area = AreaProvider.Default.CreateArea(MyTelComboBox.Text);
                // Uses ordinal, case-sensitive equality with the legacy host assembly's path.
                if (textBoxAssembly.Text == typeof(LegacyAddin).Assembly.Location)
                {
                    // First throws if no discovered legacy entry has this class name; the catch
                    // below logs the exception.
                    CrmAddinInfo selected = comboBoxAddin.AllItems.Cast<CrmAddinInfo>().First(i => i.Type.IsLegacy && i.Type.TypeFullName == SelectedAddinClassComboBox.Text);
                    LogEvent("Creating instance of legacy '" + selected.Type.TypeFullName + "'...");
                    _addin = new LegacyAddin(instanceId, selected.Type, _addinHost);
                }
                else
                {
                    Type addinType = Assembly.LoadFrom(textBoxAssembly.Text).GetType(SelectedAddinClassComboBox.Text);
                    LogEvent("Creating instance of '" + SelectedAddinClassComboBox.Text + "'...");
                    // Tries the constructor that best fits the instance id, web server and host.
                    // If this returns null, the parameterless constructor is used instead.
                    _addin = (ICrmAddin)addinType.CreateInstanceWithBestAvailableConstructor(instanceId, _webServer, _addinHost);
                    if (_addin == null)
                    {
                        _addin = (ICrmAddin)Activator.CreateInstance(addinType);
                    }
                }
                timer.Stop();
                Text = "CRM Addins Test App - " + _addin.GetType().AssemblyQualifiedName;
                LogEvent("Created instance in " + timer.Elapsed);
                // Only a successful create enables Load, Unload and the configuration button.
                buttonConfigNew.Enabled = buttonUnload.Enabled = buttonLoad.Enabled = true;
            }
            catch (Exception err)
            {
                LogEvent("CREATE FAILED", err);
                // Re-enables the selectors so a new attempt can be made; the Load and Unload
                // buttons stay disabled.
                CreateAddinButton.Enabled = SelectedInstanceComboBox.Enabled = MyTelComboBox.Enabled = SelectedAddinClassComboBox.Enabled = true;
            }
        }

        private async void ButtonLoad_Click(object sender, EventArgs e)
        {
            try
            {
                buttonLoad.Enabled = false;
                LogEvent("Loading addin...");
                Stopwatch timer = Stopwatch.StartNew();
                // Requires an addin from CreateAddinButton_Click. Its storage comes from the
                // factory, keyed by the addin's Id.
                await Domain.Instance.Loader.Load(_addin, _keyValueStorageFactory.GetCrmAddinStorage(_addin.Id)).ConfigureAwait(true);
                timer.Stop();
                LogEvent("Loaded in " + timer.Elapsed, _addin);
                // A search or cursor addin that reports no record types is unloaded, and an
                // exception is thrown; a failed unload becomes the inner exception. The catch
                // below logs it and re-enables Load, while _addin keeps the instance. Addins with
                // neither feature pass this check even with no record types.
                if (!(_addin.RecordTypes ?? Enumerable.Empty<AddressBookRecordType>()).Any())
                {
                    if (_addin is ISearchFeature || _addin is ICursorFeature)
                    {
                        Exception unloadEx = null;
                        try
                        {
                            await _addin.Unload();
                        }
                        catch (Exception ex)
                        {
                            unloadEx = ex;
                        }

                        if (unloadEx != null)
                        {
                            throw new Exception("The addin did not put any AddressBookRecordTypes in its RecordTypes property, so TELLEREN attempted to unload the addin. But the unload attempt failed.", unloadEx);
                        }

                        throw new Exception("The addin did not put any AddressBookRecordTypes in its RecordTypes property, so TELLEREN unloaded the addin.");
                    }
                }
                // Each feature tab is enabled only if the addin implements the matching feature
                // interface.
                tabPageCursor.Enabled = _addin is ICursorFeature;
                tabPageSearch.Enabled = _addin is ISearchFeature;
                tabPageModify.Enabled = _addin is IModifyFeature;
                tabPageRelated.Enabled = _addin is IRelatedDataFeature;
                comboBoxNewContactType.Items.Clear();
                // Lists only record types that allow creation; the list is empty when RecordTypes
                // is null.
                comboBoxNewContactType.Items.AddRange(_addin.RecordTypes?.Where(rt => rt.CanCreate).Select(rt => rt.Name).ToArray() ?? Array.Empty<string>());
            }
            catch (Exception err)
            {
                LogEvent("LOAD FAILED", err);
                buttonLoad.Enabled = true;
            }
        }
    }
}
