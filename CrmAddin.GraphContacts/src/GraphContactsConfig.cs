/*
 * Builds the add-in's settings page: a client id box, Authorize and Cancel buttons, a status tip,
 * a contact folder tree and, when related data is enabled, a calendar list and a mail folder tree.
 * LoadConfig reads the saved settings and, if a token is stored, re-checks authorization in the
 * background. TestAuthAsync creates the API client, shows the user's name and refills the trees
 * and list. Every folder node gets a placeholder child ending in "\." so it shows as expandable;
 * the first expansion removes the placeholder and loads the real children through the client.
 * SaveConfig copies the chosen items back into the shared settings object and writes it, so
 * LoadConfig must run first, and TestAuthAsync must have set the client before any node can be
 * expanded.
 */
using CrmAddin.GraphContacts.Api;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using Logger = IXRIRIX.Common.Logging.Logger;

namespace CrmAddin.GraphContacts
{
    public class GraphContactsConfig : CrmConfiguration
    {
        /// <summary>
        /// The order of this list is the order of the Controls array; Controls returns a new array
        /// on each read.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _clientId;
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authState;
        private TreeList _contactFolders;
        private Tip _relatedData;
        private TreeList _relatedMailFolders;
        private OptionList _relatedCalendars;
        /// <summary>
        /// Created by each Authorize click and disposed when that click's handler ends; only the
        /// name lookup in TestAuthAsync observes its token.
        /// </summary>
        private System.Threading.CancellationTokenSource _authCanceller;
        /// <summary>
        /// Null until LoadConfig runs; SaveConfig, TestAuthAsync and the folder helpers all read or
        /// write it.
        /// </summary>
        private GraphContactsSettings _currentSettings;
        /// <summary>
        /// Set by TestAuthAsync; the expansion handlers use it to fetch child folders.
        /// </summary>
        private GraphContactsClient _client;
        public override BaseControl[] Controls => _controls.ToArray();
        /// <summary>
        /// Only selected nodes holding a Folder are kept, so the null-valued "\." placeholders
        /// never reach the settings. The list's selected values are cast to Calendar.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.Folders = _contactFolders.Nodes.Where(n => n.Selected && n.Value is Folder).Select(n => (Folder)n.Value).ToArray();
            _currentSettings.RelatedCalendars = _relatedCalendars.SelectedValues.Cast<Calendar>().ToArray();
            _currentSettings.RelatedMailFolders = _relatedMailFolders.Nodes.Where(n => n.Selected && n.Value is Folder).Select(n => (Folder)n.Value).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// With null storage the settings start empty and have no Storage of their own. A stored
        /// token starts TestAuthAsync on a pool thread without awaiting it, so LoadConfig returns
        /// before authorization is known; failures appear only in the status tip and the log.
        /// </summary>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null
                ? new GraphContactsSettings()
                : await GraphContactsSettings.LoadAsync(storage).ConfigureAwait(false);
            _clientId.Value = _currentSettings.ClientId;
            // False for both a null and an empty token, which leave the state as "Not
            // authorized.".
            if (_currentSettings.Token?.Length > 0)
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await TestAuthAsync().ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        _authState.Value = "Not authorized. " + ex.Message;
                    }
                });
            }
            else _authState.Value = "Not authorized.";
        }

        /// <summary>
        /// Creates every control and wires its handlers once, from the constructor; the three
        /// related-data controls join Controls only when UcEnvironment.IsRelatedDataEnabled is set
        /// at that moment.
        /// </summary>
        private void CreateControls()
        {
            _clientId = new TextBox() { Label = "Client id" };
            // Authorize is enabled only while the text parses as a GUID: "abc" disables it, a GUID
            // such as 3f2504e0-4f89-11d3-9a0c-0305e82c3301 enables it.
            _clientId.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(TextBox.Value))
                    _authorize.Enabled = Guid.TryParse(_clientId.Value, out _);
            };
            _authorize = new Button() { Label = "Authorize..." };
            _authorize.Clicked += Authorize_Clicked;
            _cancelAuth = new Button() { Label = "Cancel", Visible = false };
            _cancelAuth.Clicked += CancelAuth_Clicked;
            _authState = new Tip() { Value = "Not authorized." };
            _contactFolders = new TreeList(true) { Label = "Folders" };
            _contactFolders.NodeExpanded += ExpandContactFolderAsync;
            _relatedData = new Tip() { IsSubHeading = true, Value = "Related data" };
            _relatedCalendars = new OptionList(Enumerable.Empty<Calendar>())
            {
                Label = "Calendars",
                ListType = OptionList.OptionListType.Grid
            };
            _relatedMailFolders = new TreeList(true) { Label = "Mail folders" };
            _relatedMailFolders.NodeExpanded += ExpandMailFolderAsync;

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _clientId, _authorize, _cancelAuth, _authState, _contactFolders });
            if (UcEnvironment.IsRelatedDataEnabled) _controls.AddRange(new BaseControl[] { _relatedData, _relatedCalendars, _relatedMailFolders });
        }

        /// <summary>
        /// An async void event handler, so every exception has to be caught here because nothing
        /// awaits it. Children load only on the first expansion: the placeholder is the marker, and
        /// once it is removed, later expansions fetch nothing.
        /// </summary>
        private async void ExpandContactFolderAsync(object sender, TreeList.TreeNodeEventArgs e)
        {
            try
            {
                if (!(e.Node?.Value is Folder))
                    return;
                // For a node at path "Contacts" the placeholder is "Contacts\.".
                if (_contactFolders.Nodes.Any(n => n.Path == e.Node.Path + @"\."))
                {
                    _contactFolders.TryRemoveNode(e.Node.Path + @"\.");
                    await AddContactFolders(e.Node).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Failed to retrieve folders.";
            }
        }

        /// <summary>
        /// With no parent only the root "Contacts" node is added. Otherwise each child path is the
        /// parent path, a backslash and the folder id; parent "Contacts" and child id "A1" give
        /// "Contacts\A1". Errors are reported in the status tip and not thrown.
        /// </summary>
        private async Task AddContactFolders(TreeList.TreeNode parentNode = null)
        {
            try
            {
                if (parentNode == null)
                {
                    AddContactFolder("Contacts", new Folder() { Id = "contacts", DisplayName = "Contacts" });
                    return;
                }
                var parentId = (parentNode.Value as Folder)?.Id;
                var parentPath = parentNode.Path;
                var childFolders = await _client.GetContactFoldersAsync(parentId).ConfigureAwait(true);
                foreach (var folder in childFolders)
                {
                    var path = (string.IsNullOrEmpty(parentPath) ? "" : parentPath + @"\") + folder.Id;
                    AddContactFolder(path, folder);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // An AggregateException is reduced to the message of its innermost cause.
                var message = (ex as AggregateException)?.GetBaseException().Message ?? ex.Message;
                _authState.Value = "Could not retrieve folders: " + message;
            }
        }

        private void AddContactFolder(string path, Folder folder)
        {
            // The node starts checked when the saved Folders contain a folder with the same Id, so
            // earlier choices survive a reload.
            _contactFolders.AddOrReplaceNode(path, folder, _currentSettings.Folders?.Any(f => f.Id == folder.Id) == true);
            _contactFolders.AddOrReplaceNode(path + @"\.", null);   // A dummy node so we have a plus sign for expandability
        }

        public GraphContactsConfig(GraphContactsAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Hides Authorize and shows Cancel while authorization runs; the finally block always
        /// swaps them back and disposes the canceller. A cancelled request surfaces as
        /// OperationCanceledException and gets its own message.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;
                // Disposes the source left over from an earlier click before replacing it.
                _authCanceller?.Dispose();
                _authCanceller = new System.Threading.CancellationTokenSource();
                _cancelAuth.Visible = true;
                _authState.Value = "Authorizing...";
                await TestAuthAsync().ConfigureAwait(true);
            }
            catch (OperationCanceledException)
            {
                _authState.Value = "Authorization cancelled.";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = ex.Message;
            }
            finally
            {
                _cancelAuth.Visible = false;
                _authorize.Visible = true;
                _authCanceller?.Dispose();
            }
        }

        /// <summary>
        /// Cancelling a source that has already been disposed throws ObjectDisposedException; the
        /// empty catch absorbs that and any other error.
        /// </summary>
        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authCanceller?.Cancel();
            }
            catch { }
        }

        /// <summary>
        /// Copies the text box value into the settings first, so the client is built from the
        /// client id currently typed. Only GetMyNameAsync can be cancelled; the calendar and folder
        /// loads that follow cannot.
        /// </summary>
        private async Task TestAuthAsync()
        {
            _currentSettings.ClientId = _clientId.Value;
            _client = ((GraphContactsAddin)Addin).CreateApiClient(_currentSettings);

            // The LoadConfig path has no canceller yet, so it passes the default, non-cancellable
            // token.
            var name = await _client.GetMyNameAsync(_authCanceller?.Token ?? default).ConfigureAwait(false);
            _authState.Value = "Authorized as " + name + ".";

            // The tree is reset to just the root "Contacts" node and its placeholder; deeper
            // folders load on expansion.
            _contactFolders.ClearNodes();
            AddContactFolder("Contacts", new Folder() { Id = "contacts", DisplayName = "Contacts" });

            if (UcEnvironment.IsRelatedDataEnabled)
            {
                _relatedCalendars.Items.Clear();
                try
                {
                    var calendars = await _client.ListCalendarsAsync().ConfigureAwait(true);
                    foreach (var calendar in calendars)
                    {
                        // An item starts checked when the saved RelatedCalendars contain a
                        // calendar with the same Id.
                        _relatedCalendars.Items.Add(new OptionList.ListItem(calendar, calendar.Name,
                            _currentSettings.RelatedCalendars.Any(c => c.Id == calendar.Id), _relatedCalendars));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    // On failure the list holds one unchecked placeholder Calendar whose Name
                    // carries the error text, and the control is disabled.
                    var error = new Calendar() { Name = "Could not list calendars. " + ex.Message };
                    _relatedCalendars.Items.Add(new OptionList.ListItem(error, error.Name, false, _relatedCalendars));
                    _relatedCalendars.Enabled = false;
                }

                _relatedMailFolders.ClearNodes();
                try
                {
                    var mailFolders = await _client.GetMailFoldersAsync().ConfigureAwait(true);
                    foreach (var mailFolder in mailFolders)
                    {
                        // Top-level mail folders use their DisplayName as the node path, and their
                        // children are keyed by id beneath it, e.g. "Inbox\B7".
                        AddMailFolder(mailFolder.DisplayName, mailFolder);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    // As with calendars, an error is shown as a single Folder node with no Id and
                    // the tree is disabled.
                    var error = new Folder() { DisplayName = "Could not list mail folders. " + ex.Message };
                    _relatedMailFolders.AddOrReplaceNode(error.DisplayName, error);
                    _relatedMailFolders.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Same first-expansion-only loading as the contact tree, using the mail folder
        /// placeholders.
        /// </summary>
        private async void ExpandMailFolderAsync(object sender, TreeList.TreeNodeEventArgs e)
        {
            try
            {
                if (!(e.Node?.Value is Folder))
                    return;
                if (_relatedMailFolders.Nodes.Any(n => n.Path == e.Node.Path + @"\."))
                {
                    _relatedMailFolders.TryRemoveNode(e.Node.Path + @"\.");
                    await AddMailFolders(e.Node).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Failed to retrieve mail folders.";
            }
        }

        /// <summary>
        /// Unlike AddContactFolders, a null parent is passed on to GetMailFoldersAsync as a null
        /// id, and the child paths then begin directly with the folder id.
        /// </summary>
        private async Task AddMailFolders(TreeList.TreeNode parentNode = null)
        {
            try
            {
                var parentId = (parentNode?.Value as Folder)?.Id;
                var parentPath = parentNode?.Path;
                var childFolders = await _client.GetMailFoldersAsync(parentId).ConfigureAwait(true);
                foreach (var folder in childFolders)
                {
                    var path = (string.IsNullOrEmpty(parentPath) ? "" : parentPath + @"\") + folder.Id;
                    AddMailFolder(path, folder);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                var message = (ex as AggregateException)?.GetBaseException().Message ?? ex.Message;
                _authState.Value = "Could not retrieve mail folders: " + message;
            }
        }

        private void AddMailFolder(string path, Folder folder)
        {
            // The node starts checked when the saved RelatedMailFolders contain a folder with the
            // same Id.
            _relatedMailFolders.AddOrReplaceNode(path, folder, _currentSettings.RelatedMailFolders?.Any(f => f.Id == folder.Id) == true);
            _relatedMailFolders.AddOrReplaceNode(path + @"\.", null);   // A dummy node so we have a plus sign for expandability
        }
    }
}
