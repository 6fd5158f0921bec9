/*
 * Event handlers for the main form that drive the loaded CRM addin held in _addin: they call its
 * search, modify, action and related-data features, time each call with a Stopwatch and pass
 * results or exceptions to LogEvent. The tag of the node selected in LogTreeView is the shared
 * state: LogTreeView_AfterSelect reads it to enable the matching group boxes and fill search
 * fields, and later button handlers read it again as their target record. Other handlers start and
 * stop the local web server, reload the demo device in the addin host, show and edit instance
 * configuration, and toggle a repeated search through the shared _cancelSearch token source. Most
 * handlers catch every exception and log it so that a failing addin call leaves the form running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Windows.Controls;
using UC.Device.Demo;
using UC.DeviceTestCommon;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Fragments;
using IXRIRIX.Presentation.Windows.Tests;
using IXRIRIX.Extensibility.WebServer.Default;
using IXRIRIX.AddinHost;
using CrmAddin.Legacy;
using Button = System.Windows.Forms.Button;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CrmAddins.Telleren
{
    partial class MainForm : Form
    {
        /// <summary>
        /// Builds a seven-character flag string in the fixed order C, L, A, M, P, E, R, with '-'
        /// for each missing feature, and caches it per addin type name. For example, a non-legacy
        /// addin implementing only ICursorFeature and IActionFeature, with no events, yields
        /// "C---P--".
        /// </summary>
        private string GetOrAddFeatures(CrmAddinInfo addinInfo)
        {
            // A null addin or type falls back to the empty-string key, so all such lookups share
            // one cache slot.
            if (_cachedFeatures.TryGetValue(addinInfo?.Type?.TypeFullName ?? "", out string features))
                return features;

            var sb = new StringBuilder();
            // Legacy addins report their features through boolean properties rather than
            // interfaces, so the M and R positions are always '-' for them.
            if (addinInfo?.Type?.IsLegacy == true)
            {
                sb.Append(addinInfo.HasCursorFeature ? 'C' : '-');
                sb.Append(addinInfo.HasSearchFeature ? 'L' : '-');
                // Either activity flag (create or show) sets the single A position.
                sb.Append(addinInfo.HasActivityFeatureCreate || addinInfo.HasActivityFeatureShow ? 'A' : '-');
                sb.Append('-');
                sb.Append(addinInfo.HasActionFeature ? 'P' : '-');
                sb.Append(addinInfo.IsEventsAddin ? 'E' : '-');
                sb.Append('-');
            }
            else
            {
                // For non-legacy addins the features come from the interfaces that the resolved
                // real type implements.
                var interfaces = addinInfo.Type?.GetRealType()?.GetInterfaces();
                // When the real type cannot be resolved, a placeholder of question marks is shown
                // instead of flags.
                if (interfaces == null)
                    sb.Append("??????");
                else
                {
                    sb.Append(interfaces.Contains(typeof(ICursorFeature)) ? 'C' : '-');
                    sb.Append(interfaces.Contains(typeof(ISearchFeature)) ? 'L' : '-');
                    sb.Append(interfaces.Contains(typeof(IActivityActionFeature)) ? 'A' : '-');
                    sb.Append(interfaces.Contains(typeof(IModifyFeature)) ? 'M' : '-');
                    sb.Append(interfaces.Contains(typeof(IActionFeature)) ? 'P' : '-');
                    sb.Append(addinInfo.IsEventsAddin ? 'E' : '-');
                    sb.Append(interfaces.Contains(typeof(IRelatedDataFeature)) ? 'R' : '-');
                }
            }

            features = sb.ToString();
            // The result is stored under the type's full name, so later calls for the same type
            // return it without reflection.
            _cachedFeatures[addinInfo.Type.TypeFullName] = features;

            return features;
        }

        private void ButtonNewContact_Click(object sender, EventArgs e)
        {
            try
            {
                // Matches the combo box text against record type names with exact, case-sensitive
                // ordinal comparison; no match is logged and nothing is created.
                var recordType = _addin.RecordTypes.FirstOrDefault((rt) => rt.Name.Equals(comboBoxNewContactType.Text, StringComparison.Ordinal));
                if (recordType == null)
                {
                    Logger.Info("Cannot create record of selected type");
                    return;
                }
                // Requires the addin to implement IModifyFeature. The resulting empty record is
                // only logged, not saved.
                var record = (_addin as IModifyFeature).CreateEmptyRecord(_addin.RecordTypes.First((rt) => rt.Name.Equals(comboBoxNewContactType.Text, StringComparison.Ordinal)).Id);
                LogEvent("Created empty record", record);
            }
            catch (Exception ex)
            {
                LogEvent("Create empty record failed", ex);
            }
        }

        private void ButtonHttpListen_Click(object sender, EventArgs e)
        {
            try
            {
                // Disposes the previous token source before creating a new one, so each Run call
                // receives a fresh, uncancelled token.
                _webServerCanceller?.Dispose();
                _webServerCanceller = new CancellationTokenSource();
                _webServer.Run(_webServerCanceller.Token);
                LogEvent("Web server is running", _webServer.BaseUris);
                // The stop button is enabled only after Run returns without throwing.
                buttonHttpStop.Enabled = true;
            }
            catch (Exception ex)
            {
                LogEvent("Failed to run web server", ex);
                Logger.Exception(ex);
            }
        }

        private void ButtonHttpStop_Click(object sender, EventArgs e)
        {
            try
            {
                // Stopping cancels the token passed to the last Run call. Clicking stop before any
                // start does nothing because the token source is still null.
                _webServerCanceller?.Cancel();
                LogEvent("Web server is stopped");
            }
            catch (Exception ex)
            {
                LogEvent("Failed to stop web server", ex);
                Logger.Exception(ex);
            }
        }

        private async void ButtonLoadDemoDevice_Click(object sender, EventArgs e)
        {
            try
            {
                // A loaded demo device is removed from the host before it is unloaded, so the host
                // never holds a device that is being unloaded.
                if (_demo.IsLoaded)
                {
                    _addinHost.RemoveDevice(_demo);
                    // ConfigureAwait(true) resumes on the UI thread, which is needed because the
                    // next line reads text box values.
                    await _demo.Unload(false).ConfigureAwait(true);
                }
                // The internal and external numbers come from the extension and telephone boxes at
                // click time. Once loading succeeds, the device is added back to the host.
                await _demo.Load(new DeviceLoadInfo() { Id = "TELLEREN-Demo-Device", OwnerName = "TELLEREN", InternalTel = MyExtnTextBox.Text, ExternalTel = MyTelComboBox.Text}).ConfigureAwait(true);
                _addinHost.AddDevice(_demo);
            }
            catch (Exception ex)
            {
                LogEvent("FAILED TO LOAD DEMO DEVICE", ex);
            }
        }

        private void ButtonShowCallControls_Click(object sender, EventArgs e)
        {
            callControl1.Visible = !callControl1.Visible;
        }

        private void ButtonGetActions_Click(object sender, EventArgs e)
        {
            try
            {
                // With an AddinRecord selected in the tree, the record's own actions are fetched;
                // otherwise the addin-level actions are requested with a null record.
                if (LogTreeView.SelectedNode?.Tag is AddinRecord record)
                {
                    LogEvent($"Getting actions for {record.Id}...");
                    var timer = Stopwatch.StartNew();
                    var actions = record.GetActions();
                    timer.Stop();
                    // The null-conditional Length leaves the count empty in the message when the
                    // call returns null.
                    LogEvent($"Got {actions?.Length} record actions in {timer.Elapsed}", actions);
                }
                else
                {
                    LogEvent($"Getting addin actions...");
                    var timer = Stopwatch.StartNew();
                    // Requires the addin to implement IActionFeature. The button is enabled only
                    // when it does.
                    var actions = (_addin as IActionFeature).GetActions(null);
                    timer.Stop();
                    LogEvent($"Got {actions?.Length} addin actions in {timer.Elapsed}", actions);
                }
            }
            catch (Exception ex)
            {
                LogEvent("GET ACTIONS FAILED", ex);
            }
        }


        private async void SelectedInstanceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SELECTED CRMADDIN CONFIG
                if (0 < SelectedInstanceComboBox.SelectedIndex)
                {
                    DeleteInstanceConfigButton.Enabled = true;
                    EditConfigButton.Enabled = true;

                    // read the config of the selected instance
                    IKeyValueStorage storage = _keyValueStorageFactory.GetCrmAddinStorage(SelectedInstanceComboBox.Text);
                    // Reads all keys of the instance storage, then fetches every value at once
                    // with Task.WhenAll. The lines array keeps the same order as the keys.
                    string[] lines = await Task.WhenAll((await storage.GetAllKeys().ConfigureAwait(true)).Select(s => storage.GetString(s))).ConfigureAwait(true);
                    try
                    {
                        // Each stored value is parsed as a JSON object; if any value fails to
                        // parse, the raw strings are logged instead.
                        JArray json = new JArray(lines.Select(s => JObject.Parse(s)));
                        LogEvent("Config", json);
                    }
                    catch
                    {
                        LogEvent("Config", lines);
                    }
                }
                else
                {
                    DeleteInstanceConfigButton.Enabled = false;
                    EditConfigButton.Enabled = false;
                }
            }
            catch { }

        }

        private async void ButtonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // The delete runs only for an AddressBookRecord and only after confirmation. The
                // default button is No, so pressing Enter cancels.
                if (LogTreeView.SelectedNode?.Tag is AddressBookRecord record
                    && DialogResult.Yes == MessageBox.Show($"Are you sure you want to delete '{string.Join(", ", record.Names)}'?", "Really delete Address Book Record?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                {
                    LogEvent($"Deleting record '{record.Id}'...");
                    var timer = Stopwatch.StartNew();
                    await record.Delete().ConfigureAwait(true);
                    timer.Stop();
                    LogEvent($"Deleted record in {timer.Elapsed}");
                }
            }
            catch (Exception ex)
            {
                LogEvent("Delete failed", ex);
            }
        }

        /// <summary>
        /// Builds the edit control for a record view model. It docks to the top and grows and
        /// shrinks with its content.
        /// </summary>
        AddressBookRecordEditControlFragment CreateAbrEditControl(AddressBookRecordViewModel abrVM)
        {
            return new AddressBookRecordEditControlFragment()
            {
                AutoSize = true,
                BackColor = Color.Brown,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Dock = DockStyle.Top,
                Padding = new Padding(10),
                Size = new Size(384, 500),
                TabIndex = 0,
                RecordViewModel = abrVM
            };
        }

        /// <summary>
        /// Looks up the addin info whose type name equals the running addin's runtime type name,
        /// and builds the model from it and the addin id. If no entry matches, null addin info is
        /// passed on.
        /// </summary>
        AddressBookRecordViewModel CreateAbrVM(AddressBookRecord abr)
        {
            return new AddressBookRecordViewModel(
                CrmAddressBookRecordModel.FromRecord(
                    CrmAddinModel.Create(comboBoxAddin.AllItems.FirstOrDefault(item => (item as CrmAddinInfo)?.Type.TypeFullName == _addin.GetType().FullName) as CrmAddinInfo, _addin.Id),
                    abr),
                new TellerenServices());
        }

        async Task ShowAbrEditFormAsync(AddressBookRecord abr, bool editMode)
        {
            // The dialog's maximum size is the screen working area minus this form's border and
            // caption size (Size minus ClientSize), so the dialog's outer frame stays on screen.
            var wa = Screen.FromControl(this).WorkingArea;
            using (var f = new Form() { AutoScroll = true })
            {
                f.MaximumSize = new Size(wa.Width - (Size.Width - ClientSize.Width), wa.Height - (Size.Height - ClientSize.Height));
                AddressBookRecordEditControlFragment abrvf = CreateAbrEditControl(CreateAbrVM(abr));
                // In view mode there is a single OK button; edit mode adds Cancel, and only edit
                // mode writes anything back.
                Button ok = new Button() { Text = editMode ? "Save" : "OK", Visible = true, Dock = DockStyle.Bottom };
                ok.Click += (sender2, e2) => { f.DialogResult = DialogResult.OK; f.Close(); };
                f.Controls.Add(ok);
                f.AcceptButton = ok;
                if (editMode)
                {
                    Button cancel = new Button() { Text = "Cancel", Visible = true, Dock = DockStyle.Bottom };
                    cancel.Click += (sender2, e2) => { f.DialogResult = DialogResult.Cancel; f.Close(); };
                    f.Controls.Add(cancel);
                    f.CancelButton = cancel;
                }
                f.Controls.Add(abrvf);
                // Uses the record type's raw image as the window icon.
                f.Icon = RawImageToIcon(abrvf.RecordViewModel.RecordType.Image);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    if (editMode)
                    {
                        // Update abr from the view model
                        abrvf.RecordViewModel.Commit();
                        // read back fields and set values
                        foreach (CrmAddressBookFieldModel field in abrvf.RecordViewModel.Fields.Select(abfvm => abfvm.Field))
                        {
                            // First throws when no field on the record matches the descriptor id.
                            // The exception reaches the caller's catch and is logged as a failed
                            // save.
                            AddressBookField fieldDescriptor = abr.Fields.First(fd => fd.Descriptor.Id == field.DescriptorId);
                            switch (fieldDescriptor?.Descriptor?.FieldType)
                            {
                                default:
                                    fieldDescriptor.Value = field.Value;
                                    break;
                                case FieldType.Phone:
                                    // Blank phone values are stored as null and blank text values
                                    // as an empty string; every other field type takes the edited
                                    // value unchanged.
                                    fieldDescriptor.Value = string.IsNullOrWhiteSpace(field.Value as string) ? null : field.Value;
                                    break;
                                case FieldType.Text:
                                    fieldDescriptor.Value = string.IsNullOrWhiteSpace(field.Value as string) ? string.Empty : field.Value;
                                    break;
                            }
                        }
                        // save record to back end
                        LogEvent($"Saving record '{abr.Id}'...");
                        var timer = Stopwatch.StartNew();
                        // Saves the mutated record and logs the record returned by the back end
                        // together with the elapsed time.
                        var newRecord = await abr.Save().ConfigureAwait(true);
                        timer.Stop();
                        LogEvent($"Saved in {timer.Elapsed}", newRecord);
                    }
                }
            }

        }

        private async void ButtonUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                if (LogTreeView.SelectedNode?.Tag is AddressBookRecord abr)
                {
                    // Opens the dialog in edit mode. Any failure from the dialog, the write-back
                    // or the save ends in the catch below.
                    await ShowAbrEditFormAsync(abr, true).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                LogEvent("Save failed", ex);
            }
        }

        private void LogTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Resets every selection-dependent control first, so the branches below only need to
            // enable what the new tag supports.
            SelectedRecordLabel.Text = "(select an address book record)";
            ModifyGroupBox.Enabled = RelatedGroupBox.Enabled = false;
            ActionsGroupBox.Enabled = buttonGetActions.Enabled = _addin is IActionFeature;
            tabPageRelated.Enabled = false;
            SelectedActionLabel.Text = "(select an action)";
            buttonDoAction.Enabled = false;

            var tag = e.Node.Tag;
            // Selecting a field with a non-empty string value copies it into a search box and
            // stops. Phone and mobile go to the "who" box, email to the email box, and other
            // phone-typed fields to the telephone box.
            if (tag is AddressBookField abf)
            {
                if (!(abf.Value is string value) || string.IsNullOrEmpty(value))
                    return;
                switch (abf.Descriptor.WellKnownName)
                {
                    case FieldWellKnownName.Phone:
                    case FieldWellKnownName.Mobile:
                        textBoxFindWho.Text = value;
                        return;
                    case FieldWellKnownName.Email:
                        textBoxFindEmail.Text = value;
                        return;
                    default:
                        if (abf.Descriptor.FieldType == FieldType.Phone)
                        {
                            textBoxFindTel.Text = value;
                            return;
                        }
                        break;
                }
            }
            // A node whose text starts with "Id = " and whose tag is a non-empty string supplies
            // the contact id for lookups.
            if (e.Node.Text.StartsWith("Id = ", StringComparison.Ordinal)
                && tag is string value2 && !string.IsNullOrEmpty(value2))
            {
                textBoxContactId.Text = value2;
                return;
            }
            if (tag is AddressBookRecord abr)
            {
                // With maxLength 9, an id such as "abcdefghijkl" becomes "abc...jkl"; a null or
                // empty id is shown as "(no id)".
                string id = Abbreviate(abr.Id, 9);
                if (string.IsNullOrEmpty(id))
                    id = "(no id)";
                // The name falls back from ContactName to the non-empty title, first and last name
                // joined with spaces, and then to "(no name)". Leading and trailing commas and
                // spaces are trimmed from the company.
                string contact = $"{abr.ContactName.OrDefaultIfNullOrWhiteSpace(string.Join(" ", new string[] { abr.Title, abr.FirstName, abr.LastName }.SelectNonEmptyAndTrim())).OrDefaultIfNullOrWhiteSpace("(no name)")}, {abr.CompanyName.OrDefaultIfNullOrWhiteSpace("(no company)").Trim(',', ' ')}";
                SelectedRecordLabel.Text = $"{abr.Type.Name} {id}{Environment.NewLine}{contact}";
                ModifyGroupBox.Enabled = _addin is IModifyFeature;
                if (_addin is IRelatedDataFeature)
                {
                    RelatedGroupBox.Enabled = true;
                    // The current check marks are copied before the list is refilled with this
                    // record type's related types. Items equal to a previously checked one are
                    // checked again, so choices survive moving between records.
                    object[] relationKinds = new object[GetRelatedDataTypesCheckedListBox.CheckedItems.Count];
                    GetRelatedDataTypesCheckedListBox.CheckedItems.CopyTo(relationKinds, 0);
                    GetRelatedDataTypesCheckedListBox.Items.Clear();
                    GetRelatedDataTypesCheckedListBox.Items.AddRange(abr.Type.RelatedDataRecordTypes ?? Array.Empty<RelatedDataRecordType>());
                    for (int i = 0; i < GetRelatedDataTypesCheckedListBox.Items.Count; ++i)
                    {
                        if (relationKinds.Contains(GetRelatedDataTypesCheckedListBox.Items[i]))
                        {
                            GetRelatedDataTypesCheckedListBox.SetItemChecked(i, true);
                        }
                    }
                }
                tabControl1.SelectTab(tabPageRecord);
            }
            else if (tag is RelatedDataRecord rdr)
            {
                string id = Abbreviate(rdr.Id, 9);
                SelectedRecordLabel.Text = $"{rdr.Type.RelationKind} {rdr.Type.Name}{Environment.NewLine}"
                    + id;
                // Related-data records enable actions only when the addin implements
                // IActionFeature.
                ActionsGroupBox.Enabled = buttonGetActions.Enabled = _addin is IActionFeature;
                tabControl1.SelectTab(tabPageRecord);
            }
            else if (tag is AddinRecord ar)
            {
                SelectedRecordLabel.Text = $"{ar.GetType().Name} {ar.Id}";
                ActionsGroupBox.Enabled = buttonGetActions.Enabled = _addin is IActionFeature;
                tabControl1.SelectTab(tabPageRecord);
            }
            else if (tag is AddinAction action)
            {
                // Selecting an action enables Do Action and disables Get Actions, because the
                // selected node is now an action rather than a record.
                ActionsGroupBox.Enabled = true;
                SelectedActionLabel.Text = action.DisplayText;
                buttonDoAction.Enabled = true;
                buttonGetActions.Enabled = false;
                tabControl1.SelectTab(tabPageRecord);
            }
            else if (tag is AddressBookRecordType rt)
            {
                tabPageRelated.Enabled = true;
                // Keeps the check marks in the search list across the refill, the same way as for
                // the record list above.
                object[] relationKinds = new object[SearchRelatedDataTypesCheckedListBox.CheckedItems.Count];
                SearchRelatedDataTypesCheckedListBox.CheckedItems.CopyTo(relationKinds, 0);
                SearchRelatedDataTypesCheckedListBox.Items.Clear();
                SearchRelatedDataTypesCheckedListBox.Items.AddRange(rt.RelatedDataRecordTypes ?? Array.Empty<RelatedDataRecordType>());
                for (int i = 0; i < SearchRelatedDataTypesCheckedListBox.Items.Count; ++i)
                {
                    if (relationKinds.Contains(SearchRelatedDataTypesCheckedListBox.Items[i]))
                    {
                        SearchRelatedDataTypesCheckedListBox.SetItemChecked(i, true);
                    }
                }
                tabControl1.SelectTab(tabPageRelated);
            }
        }

        /// <summary>
        /// Keeps equal-length head and tail around "..." when source is longer than maxLength. half
        /// is (maxLength - 3) / 2 rounded down, so an even maxLength gives a result one character
        /// shorter. Null or short strings are returned unchanged.
        /// </summary>
        static string Abbreviate(string source, int maxLength)
        {
            if (source?.Length > maxLength)
            {
                int half = (maxLength - 3) / 2;
                return $"{source.Substring(0, half)}...{source.Substring(source.Length - half)}";
            }
            else
                return source;
        }

        private void ComboBoxNewContactType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which keeps the create button
            // disabled.
            ButtonNewContact.Enabled = -1 != comboBoxNewContactType.SelectedIndex;
        }

        private void LogTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyData must equal exactly Ctrl+C, so other modifiers such as Shift do not copy.
            if (!string.IsNullOrEmpty(LogTreeView.SelectedNode?.Text) && (Keys.C | Keys.Control) == e.KeyData)
            {
                Clipboard.SetText(LogTreeView.SelectedNode.Text);
                e.Handled = true;
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            UnloadExisting();
        }

        private void ComboBoxAddin_TextChanged(object sender, EventArgs e)
        {
            // Routes typed text through the same handler as a list selection.
            ComboBoxAddin_SelectedIndexChanged(sender, e);
        }

        private void ComboBoxAddin_DropDownClosed(object sender, EventArgs e)
        {
            Console.WriteLine($"Closed {sender}");
        }

        private void MyExtnTextBox_TextChanged(object sender, EventArgs e)
        {
            // Overwrites the tail of the telephone text with the extension, replacing as many
            // trailing characters as the extension has. For example, "5550100" with extension "42"
            // becomes "55501" + "42" = "5550142". An extension longer than the number replaces all
            // of it.
            MyTelComboBox.Text = MyTelComboBox.Text.Substring(0, Math.Max(0, MyTelComboBox.Text.Length - MyExtnTextBox.Text.Length)) + MyExtnTextBox.Text;
        }

        private async void GetRelatedDataButton_Click(object sender, EventArgs e)
        {
            try
            {
                var timer = Stopwatch.StartNew();
                List<RelatedDataRecordType> logTypes = new List<RelatedDataRecordType>();
                // Only checked items that are RelatedDataRecordType instances are passed to the
                // addin.
                foreach (var t in GetRelatedDataTypesCheckedListBox.CheckedItems)
                {
                    if (t is IXRIRIX.Common.CrmAddin.RelatedDataRecordType r)
                        logTypes.Add(r);
                }
                // Offset and count come from the numeric boxes, and their decimal values are
                // truncated to int. The selected tree node's tag is passed as the record.
                AddinRecord[] result = await (_addin as IRelatedDataFeature).GetRelatedData(LogTreeView.SelectedNode.Tag as AddressBookRecord, logTypes.ToArray(), (int)OffsetNud.Value, (int)CountNud.Value).ConfigureAwait(true);
                timer.Stop();
                LogEvent($"Got {result.Length} related records in {timer.Elapsed}", result);
            }
            catch (Exception ex)
            {
                LogEvent("Get related data failed", ex);
            }
        }

        private void SearchRelatedDataTypesCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the checked state changes, so CheckedItems.Count still holds
            // the old count and is adjusted by the pending change. With one item checked,
            // unchecking it gives 0 and disables the button.
            int newCheckedItemsCount = SearchRelatedDataTypesCheckedListBox.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1);
            SearchRelatedDataButton.Enabled = 0 < newCheckedItemsCount;
        }

        private void GetRelatedDataTypesCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            int newCheckedItemsCount = GetRelatedDataTypesCheckedListBox.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1);
            // The button also requires an address book record to be selected in the tree.
            GetRelatedDataButton.Enabled = 0 < newCheckedItemsCount && LogTreeView.SelectedNode.Tag is AddressBookRecord;
        }

        private async void SearchRelatedDataButton_Click(object sender, EventArgs e)
        {
            try
            {
                var timer = Stopwatch.StartNew();
                List<RelatedDataRecordType> logTypes = new List<RelatedDataRecordType>();
                foreach (var t in SearchRelatedDataTypesCheckedListBox.CheckedItems)
                {
                    if (t is IXRIRIX.Common.CrmAddin.RelatedDataRecordType r)
                        logTypes.Add(r);
                }
                var searchParams = new IXRIRIX.Common.Core.RelatedSearchParameters()
                {
                    EmailAddress = textBoxRelatedEmail.Text,
                    Count = (int)numericUpDownRelatedDataCount.Value,
                    Offset = (int)numericUpDownRelatedDataOffset.Value,
                    StartDate = DateTimePickerRelFrom.Value.ToUniversalTime(),
                    EndDate = DateTimePickerRelTo.Value.ToUniversalTime(),
                    WithPictures = false,
                };
                AddinRecord[] result = await (_addin as IRelatedDataFeature).GetRelatedDataBySearchParameters(searchParams, logTypes.ToArray()).ConfigureAwait(true);
                timer.Stop();
                LogEvent($"Found {result.Length} related records in {timer.Elapsed}", result);
            }
            catch (Exception ex)
            {
                LogEvent("Get related data failed", ex);
            }
        }

        private void StressButton_Click(object sender, EventArgs e)
        {
            try
            {
                // A non-null token source means a stress run is active, so this click cancels it
                // and restores both button captions.
                if (null != _cancelSearch)
                {
                    StressButton.Text = "stress";
                    buttonSearch.Text = "search";
                    _cancelSearch.Cancel();
                }
                else
                {
                    _cancelSearch = new CancellationTokenSource();
                    StressButton.Text = buttonSearch.Text = "cancel";
                    // Starts the repeated search through DoSearch with a count of 30, sharing
                    // _cancelSearch with the search button, which now reads "cancel".
                    DoSearch(30);
                }
            }
            catch (Exception ex)
            {
                LogEvent("STRESS-TEST FAILED", ex);
                StressButton.Text = "stress";
                buttonSearch.Text = "search";
            }
        }

        private async void DeleteInstanceConfigButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Deletes the instance's key-value storage first and then its settings entry, then
                // reruns the addin-class selection handler so the instance list reflects the
                // deletion.
                string instanceId = (SelectedInstanceComboBox.SelectedItem as InstanceInfo).Id;
                await _keyValueStorageFactory.DeleteCrmAddinStorage(instanceId).ConfigureAwait(true);
                await settings.DeleteInstance(instanceId).ConfigureAwait(true);
                SelectedAddinClassComboBox_SelectedIndexChanged(sender, e);
            }
            catch (Exception ex)
            {
                LogEvent("Delete instance config failed", ex);
            }
        }
    }
}
