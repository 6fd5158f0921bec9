/*
 * Runs a WinForms test harness for CRM add-ins. When the form is first shown, it finds an
 * area-code database (asking the user if none is found), loads branding resources and subscribes
 * to add-in load and unload events. It then loads and re-stores the Telleren settings kept as JSON
 * in the temp folder, and fills the add-in list. A test run reads control values on the UI thread,
 * then starts an external test-runner process on a worker thread and sends each output line to the
 * logger. Other handlers change process-wide HTTPS settings through ServicePointManager, keep the
 * protocol checklist consistent, and search the log tree using the shared _searchItems,
 * _searchResults and _searchIndex state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.Common.Windows.Utils;
using UC.Crm.Interfaces.Setup;
using UC.Crm.Setup;
using IXRIRIX.Extensibility.WebServer.Default;
using IXRIRIX.Localization;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Domain;
using Device.Demo;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CrmAddins.Telleren
{
  public partial class MainForm : Form
  {
    /// <summary>
    /// Double-clicking the log grid empties the log target.
    /// </summary>
    private void LogDataGridView_DoubleClick(object sender, EventArgs e)
    {
      _logTarget.Clear();
    }

    /// <summary>
    /// The steps run in order: area data first, then branding, event subscriptions, settings and
    /// finally the add-in list. Any exception is logged rather than rethrown, because an async void
    /// handler has no caller to receive it.
    /// </summary>
    private async void MainForm_Shown(object sender, EventArgs e)
    {
      try
      {
        await InitAreasAsync().ConfigureAwait(true);
        InitBranding();
        Domain.Instance.Loader.AddinLoaded += AddinLoaded;
        Domain.Instance.Loader.AddinUnloaded += AddinUnloaded;
        TellerenSettings currentAddinSettings = await this.AddinSettingsInput.GetOrCreateCrmAddinSettingsAsync(null);
        await this.AddinSettingsInput.LoadSettingsAsync(currentAddinSettings);
        await this.AddinSettingsInput.StoreSettingsAsync();
        UploadSolutionPaths();
      }
      catch (Exception ex)
      {
        this.LogEvent("Initialization failed", ex);
      }
      finally
      {
        // The default cursor is restored whether initialization succeeded or failed.
        this.Cursor = Cursors.Default;
      }
    }

    private TellerenSettingsInput _settingsInput;

    /// <summary>
    /// Created lazily on first access. The file path is &lt;temp&gt;\Integrator\Telleren.json, and
    /// the callback copies each settings object the input produces into the settings field.
    /// </summary>
    private TellerenSettingsInput AddinSettingsInput => _settingsInput ??= new TellerenSettingsInput(Path.Combine(Path.GetTempPath(), "Integrator", "Telleren.json"), s => settings = s);

    private void AddinLoaded(object sender, TimeSpan elapsed)
    {
      // Add-in events may be raised off the UI thread, so the title update goes through
      // SmartInvoke. The cast to ICrmAddin throws if the sender is any other type.
      this.SmartInvoke(() => Text = $"CRM Addins Test App - {((ICrmAddin)sender).GetDescription()} ({((ICrmAddin)sender).Id}) loaded in {elapsed}");
    }

    private void AddinUnloaded(object sender, TimeSpan elapsed)
    {
      // Shows the full runtime type name of the sender in the title bar, again marshalled through
      // SmartInvoke.
      this.SmartInvoke(() => Text = $"CRM Addins Test App - {sender.GetType().FullName} unloaded in {elapsed}");
    }

    // Fills the add-in list with the add-ins found (installed and legacy) and makes the host the add-ins are created with.
    private void UploadSolutionPaths()
    {
      // Each ??= creates the session, host and device only on the first call, and later calls
      // reuse them.
      _ucSession ??= new UcSession(Array.Empty<IXRIRIX.Common.Core.IProvider>(), _keyValueStorageFactory);
      _addinHost ??= new DemoAddinHost(_ucSession);
      _demo ??= new DemoDevice();
      var addins = DiscoverAddins();
      comboBoxAddin.AllItems = addins.Cast<object>().ToList();
      comboBoxAddin.Enabled = true;
      lblWait.Visible = false;
      comboBoxAddin.Text = string.Empty;
      // Text is cleared first, so if IsLastSelectedAddin matches none of the add-ins, the
      // selection becomes null and the box stays empty.
      comboBoxAddin.SelectedItem = addins.FirstOrDefault(IsLastSelectedAddin);
    }

    private async Task InitAreasAsync()
    {
      LogEvent("Looking for Areas.db...", null);
      // The folders are tried in this order and the first one holding Areas.db wins. The last
      // entry is relative and resolves against the current working directory, three levels up,
      // into a Databases folder.
      var candidateFolders = new[]
      {
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Integrator"),
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TalraDex"),
        Program.EntryDirectory,
        new FileInfo("../../../Databases/").FullName
      };

      var selectedFile = candidateFolders.Select(folder => Path.Combine(folder, "Areas.db")).FirstOrDefault(File.Exists);

      if (selectedFile == null)
      {
        // No candidate folder had the file, so the user picks a .db file, starting in the entry
        // directory; cancelling gives null.
        selectedFile = await ShowFilePickerDialog(Program.EntryDirectory, new Dictionary<string, string[]>() { ["Database"] = new[] { "db" } }).ConfigureAwait(true);
        if (selectedFile == null)
        {
          Application.Exit();
        }
      }

      LogEvent("Initializing area code data...", selectedFile);
      // The chosen path is made absolute before the SQLite-backed provider is installed as the
      // global area-code source.
      AreaProvider.Initialize(new SqliteAreaProvider(new FileInfo(selectedFile!).FullName));
    }

    private Task<string?> ShowFilePickerDialog(string? initialFolder, IDictionary<string, string[]>? allowedFileTypes = null)
    {
      // The dialog runs through UiUtils.ExecuteUiNonblocking, and its result comes back as a task.
      // The result is the chosen full path, or null when the dialog is not closed with OK.
      return UiUtils.ExecuteUiNonblocking(() =>
      {
        using var dialog = new OpenFileDialog();

        dialog.InitialDirectory = initialFolder;

        if (allowedFileTypes != null)
        {
          dialog.Filter = BuildFilter(allowedFileTypes);
        }

        dialog.Multiselect = false;

        if (dialog.ShowDialog() == DialogResult.OK)
        {
          return dialog.FileName;
        }

        return null;
      });
    }

    /// <summary>
    /// Builds an OpenFileDialog filter. Each entry becomes "description|*.ext1;*.ext2" and the
    /// entries are joined with "|". For example, {"Images": ["png","jpg"], "Text": ["txt"]} gives
    /// "Images|*.png;*.jpg|Text|*.txt". An empty dictionary gives an empty string.
    /// </summary>
    private static string BuildFilter(IDictionary<string, string[]> fileTypes)
    {
      var entries = new List<string>();

      foreach (var kvp in fileTypes)
      {
        var description = kvp.Key;
        var fileMask = string.Join(";", kvp.Value.Select(s => "*." + s));
        entries.Add(description + "|" + fileMask);
      }

      return string.Join("|", entries);
    }

    private void InitBranding()
    {
      LogEvent("Looking for branding resources...", null);
      // Both resource files in the entry directory are always wrapped in OptimizedResourceBranding
      // and added in this order; this code does not check that they exist.
      var brandingToUse = new List<IBranding>(new[]
      {
        Path.Combine(Program.EntryDirectory, "UC.Static.Windows.Resources.resources"),
        Path.Combine(Program.EntryDirectory, "UC.Static.Resources.resources")
      }.Select(s => new OptimizedResourceBranding(s)).Cast<IBranding>());

      var appInfoFile = Path.Combine(Program.EntryDirectory, "application.info");
      // application.info is optional: when it is missing or empty, only the resource branding goes
      // into the hub.
      var appInfoContents = File.Exists(appInfoFile) ? File.ReadAllText(appInfoFile) : null;

      if (!appInfoContents.IsNullOrEmpty())
      {
        var brandingFromFile = ApplicationInfoBranding.LoadFromString(appInfoContents);
        brandingToUse.Add(brandingFromFile);
      }

      var branding = new BrandingHub(brandingToUse);
      // A fresh Branding instance is pushed as dynamic branding on the hub before the hub is
      // loaded globally.
      branding.PushDynamicBranding(new Branding());

      LogEvent("Loading branding...", branding);
      IXRIRIX.Common.Branding.Branding.Load(branding);
    }

    private void LogLevelMenuItem_Click(object sender, EventArgs e)
    {
      // The five level items act as a radio group: only the clicked item stays checked.
      foreach (var mi in new[] { ErrorMenuItem, WarningMenuItem, InfoMenuItem, DebugMenuItem, TraceMenuItem })
      {
        mi.Checked = (mi == sender);
      }

      // Each item's Tag holds the numeric LogLevel value, converted with Convert.ToInt32 before
      // the cast.
      _logTarget.CurrentLevel = (LogLevel)Convert.ToInt32((sender as ToolStripMenuItem)!.Tag);
    }

    private void HttpInMenuItem_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void HttpOutMenuItem_CheckedChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Control texts are read here on the UI thread, because the worker started by Task.Run must
    /// not touch controls. ConfigureAwait(true) resumes on the UI thread.
    /// </summary>
    private async void TestButton_Click(object sender, EventArgs e)
    {
      var asm = textBoxAssembly.Text;
      var type = SelectedAddinClassComboBox.Text;
      var inst = SelectedInstanceComboBox.Text;
      await Task.Run(() => RunTests(asm, type, inst, false)).ConfigureAwait(true);
    }

    /// <summary>
    /// Runs on a thread-pool thread. Scratch data goes to %TEMP%\CrmAddins\&lt;instance&gt;, and
    /// the runner is expected three folders above the executable, under
    /// CrmAddinsTestRunner\bin\Debug\net7.0.
    /// </summary>
    private void RunTests(string assemblyPath, string typeName, string configInstance, bool waitForDebugger)
    {
      try
      {
        var tempFolder = Path.Combine(Path.GetTempPath(), "CrmAddins", configInstance);
        var testRunnerPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath)!, @"..\..\..\CrmAddinsTestRunner\bin\Debug\net7.0", "CrmAddinsTestRunner.exe"));

        if (!File.Exists(testRunnerPath))
        {
          // If the runner is missing, an info dialog shows the expected path and nothing is
          // started.
          Platform.Current.ShowInfoDialog("CrmAddinsTestRunner not found", "Make sure CrmAddinsTestRunner.exe exists at the path:\r\n" + testRunnerPath);
          return;
        }

        // The arguments are the assembly path, the type name and the temp folder, each quoted by
        // QuoteArgument. A literal " debug" is appended when waitForDebugger is true.
        var startInfo = new ProcessStartInfo(testRunnerPath, $"{QuoteArgument(assemblyPath)} {QuoteArgument(typeName)} {QuoteArgument(tempFolder)}{(waitForDebugger ? " debug" : "")}")
        {
          RedirectStandardOutput = true,
          StandardOutputEncoding = Encoding.UTF8,
          UseShellExecute = false
        };

        using var process = Process.Start(startInfo);

        // Output is read line by line until the process closes standard output; this blocks the
        // worker thread, not the UI.
        while (!process.StandardOutput.EndOfStream)
        {
          var line = process.StandardOutput.ReadLine();
          // Lines containing '!' are logged as errors, and every other line as info.
          if (line.Contains('!'))
          {
            Logger.Error(line);
          }
          else
          {
            Logger.Info(line);
          }
        }

        // Logs the expanded path of the results log together with the runner's exit code.
        LogEvent("Testing complete.", new { ResultsFile = Environment.ExpandEnvironmentVariables("%TEMP%\\addin-test-results.log"), process.ExitCode });
      }
      catch (Exception ex)
      {
        // Any failure, including a failed process start, is logged instead of being allowed to
        // escape the background task.
        LogEvent("Error while running tests.", ex);
      }
    }

    /// <summary>
    /// Wraps a value in double quotes as one command-line argument. Backslashes before a quote are
    /// doubled and the quote is escaped, and trailing backslashes are doubled so they cannot escape
    /// the closing quote. For example, a"b becomes "a\"b" and C:\dir\ becomes "C:\dir\\"; null
    /// becomes "".
    /// </summary>
    private static string QuoteArgument(string value)
    {
      var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
      escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
      return "\"" + escaped + "\"";
    }

    /// <summary>
    /// A right-click runs the same tests with waitForDebugger set to true, so the runner gets the
    /// extra debug argument.
    /// </summary>
    private async void TestButton_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        var asm = textBoxAssembly.Text;
        var type = SelectedAddinClassComboBox.Text;
        var inst = SelectedInstanceComboBox.Text;
        await Task.Run(() => RunTests(asm, type, inst, true)).ConfigureAwait(true);
      }
    }

    /// <summary>
    /// The callback is process-wide. Null restores the default validation, while the lambda accepts
    /// every server certificate whatever its policy errors.
    /// </summary>
    private void ValidateCertsCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (ValidateCertsCheckBox.Checked)
      {
        ServicePointManager.ServerCertificateValidationCallback = null;
      }
      else
      {
        ServicePointManager.ServerCertificateValidationCallback = (sender2, cert, chain, sslPolicyErrors) => true;
      }

      this.LogEvent("HTTPS server certificate validation is " + (ValidateCertsCheckBox.Checked ? "enabled" : "disabled"), null);
    }

    private void UpdateSecurityProtocolButton_Click(object sender, EventArgs e)
    {
      // IndexOf returns -1 when SystemDefault is not in the list, and defaultChecked is then
      // false.
      var defaultIndex = SecurityProtocolCheckedListBox.Items.IndexOf(SecurityProtocolType.SystemDefault);
      var defaultChecked = defaultIndex != -1 && SecurityProtocolCheckedListBox.GetItemChecked(defaultIndex);

      // A checked SystemDefault overrides every other choice, and this path returns before the log
      // line.
      if (defaultChecked)
      {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
        return;
      }

      // SystemDefault has the value 0, so starting from it adds no bits and the result is the
      // union of the checked items; checking Tls12 and Tls13 gives Tls12 | Tls13.
      var securityProtocol = SecurityProtocolType.SystemDefault;
      foreach (SecurityProtocolType securityProtocolType in SecurityProtocolCheckedListBox.CheckedItems)
      {
        securityProtocol |= securityProtocolType;
      }

      ServicePointManager.SecurityProtocol = securityProtocol;
      this.LogEvent($"Using HTTPS protocols: [{ServicePointManager.SecurityProtocol}]", null);
    }

    private void SecurityProtocolCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      // ItemCheck fires before the new state is applied, so the correction is queued with
      // BeginInvoke to run afterwards. Checking a protocol unchecks SystemDefault, checking
      // SystemDefault unchecks all the others, and unchecking the last item re-checks
      // SystemDefault.
      BeginInvoke(new Action(() =>
      {
        var defaultIndex = SecurityProtocolCheckedListBox.Items.IndexOf(SecurityProtocolType.SystemDefault);
        if (e.NewValue == CheckState.Checked)
        {
          if (e.Index != defaultIndex)
          {
            SecurityProtocolCheckedListBox.SetItemChecked(defaultIndex, false);
          }
          else
          {
            for (var i = 0; i < SecurityProtocolCheckedListBox.Items.Count; i++)
            {
              if (i != defaultIndex && SecurityProtocolCheckedListBox.GetItemChecked(i))
              {
                SecurityProtocolCheckedListBox.SetItemChecked(i, false);
              }
            }
          }
        }
        else if (SecurityProtocolCheckedListBox.CheckedIndices.Count == 0)
        {
          SecurityProtocolCheckedListBox.SetItemChecked(defaultIndex, true);
        }
      }));
    }

    private void AutoScrollToolStripButton_CheckedChanged(object sender, EventArgs e)
    {
      // The log target follows the toolbar toggle for auto-scrolling.
      _logTarget.AutoScroll = AutoScrollToolStripButton.Checked;
    }

    private void LogTreeView_DoubleClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each Enter moves to the next match. Matches are computed only when _searchResults is empty,
    /// which TextChanged and clearing the tree both ensure. Keys are matched case-sensitively,
    /// while string field values are matched ignoring case.
    /// </summary>
    private void SearchToolStripTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        if (_searchResults.Length == 0)
        {
          _searchResults = _searchItems
            .Where(kvp => kvp.Key.Contains(SearchToolStripTextBox.Text) || kvp.Value.Abr.Fields.Any(f => f.Value is string str && str.Contains(SearchToolStripTextBox.Text, StringComparison.OrdinalIgnoreCase)))
            .SelectMany(r => r.Value.Nodes)
            .ToArray();
          _searchIndex = -1;
        }

        // The index is pre-incremented and wraps to 0 past the end, so with three results
        // successive presses visit 0, 1, 2, 0. The TreeNode pattern skips null entries.
        if (_searchResults.Length != 0 && _searchResults[++_searchIndex >= _searchResults.Length ? _searchIndex = 0 : _searchIndex] is TreeNode node)
        {
          e.SuppressKeyPress = true;
          e.Handled = true;
          // Auto-scroll is switched off so new log entries do not scroll the found node out of
          // view.
          AutoScrollToolStripButton.Checked = false;
          node.EnsureVisible();
          LogTreeView.SelectedNode = node;
          node.FirstNode?.EnsureVisible();
          LogTreeView.SelectedNode = node.FirstNode ?? LogTreeView.SelectedNode;
          node.FirstNode?.Expand();

          // When the node has children, the last child ends up selected and expanded. _lastRoot is
          // shown before it so that the last child is what finally stays in view.
          if (node.LastNode is TreeNode lastNode)
          {
            LogTreeView.SelectedNode = lastNode;
            lastNode.Expand();
            _lastRoot?.EnsureVisible();
            lastNode.EnsureVisible();
          }
        }
      }
    }

    private void SearchToolStripTextBox_TextChanged(object sender, EventArgs e)
    {
      // Any text change drops the cached matches, so the next Enter searches again.
      _searchResults = [];
    }

    private void LogTreeView_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        // A right-click clears the tree together with the search index and cached results, so no
        // search can return a removed node.
        LogTreeView.Nodes.Clear();
        _searchItems.Clear();
        _searchResults = [];
      }
    }

    private async void EditConfigButton_Click(object sender, EventArgs e)
    {
      try
      {
        using var form = new ConfigEditor();
        // The editor gets the storage for the instance named in the combo box, and the instance
        // selection handler is run again once the modal dialog closes.
        await form.SetStorageAsync(_keyValueStorageFactory.GetCrmAddinStorage(SelectedInstanceComboBox.Text));
        form.ShowDialog(this);
        SelectedInstanceComboBox_SelectedIndexChanged(sender, e);
      }
      catch (Exception ex)
      {
        LogEvent("Edit config failed", ex);
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
