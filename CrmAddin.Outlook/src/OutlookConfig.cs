/*
 * Builds the Outlook settings panel for the CRM addin. The user picks a profile, then a store in
 * that profile, then browses the store's folder tree to choose a contacts folder and, when related
 * data is enabled, a list of related data folders. Each step triggers the next: the constructor
 * loads profiles, selecting a profile logs on and loads its stores, selecting a store loads the
 * top-level folders, and expanding a node loads its subfolders on demand. Session calls run
 * through Task.Run and resume with ConfigureAwait(true), so the controls are updated back on the
 * original context. Every choice is kept in _currentSettings, which LoadConfig replaces from
 * storage and SaveConfig writes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CrmAddin.Outlook.Common;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Windows.Forms;

namespace CrmAddin.Outlook
{
	public class OutlookConfig : CrmConfiguration
	{
		private readonly OutlookSession _session;
		private readonly OptionList _profile;
		private readonly OptionList _store;
		private readonly TextBox _contactsFolder;
		private readonly OptionList _relatedFolders;
		private readonly Button _removeRelatedFolder;
		private readonly TreeList _folders;
		private readonly Button _selectContactsFolder;
		private readonly Button _addRelatedFolder;
		private readonly Tip _error;
		private readonly BaseControl[] _controls;
		/// <summary>
		/// Working copy of the settings. It starts as defaults until LoadConfig replaces it, and
		/// the loaders read it to decide which profile, store and folders to preselect.
		/// </summary>
		private OutlookSettings _currentSettings = new OutlookSettings();

		public OutlookConfig(ICrmAddin addin, OutlookSession session)
			: base(addin)
		{
			if (addin == null)
			{
				throw new ArgumentNullException(nameof(addin));
			}
			_session = session;

			_profile = new OptionList(Enumerable.Empty<OptionList>()) { Label = "Profile", ListType = OptionList.OptionListType.ComboBox };
			_profile.ItemSelectedChanged += ProfileSelected;

			_store = new OptionList(Enumerable.Empty<OptionList>()) { Label = "Store", ListType = OptionList.OptionListType.ComboBox, Enabled = false };
			_store.ItemSelectedChanged += StoreSelected;

			_contactsFolder = new TextBox() { Label = "Contacts folder", IsLocked = true };

			_relatedFolders = new OptionList(Enumerable.Empty<Common.Folder>()) { Enabled = false, Label = "Related data folders", ListType = OptionList.OptionListType.SelectionBox };
			// The Remove button depends on a highlighted item, so button states are recomputed
			// whenever the highlight changes.
			_relatedFolders.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == nameof(OptionList.HighlightedItem))
				{
					UpdateButtons();
				}
			};

			_removeRelatedFolder = new Button { Enabled = false, Label = "Remove" };
			_removeRelatedFolder.Clicked += RemoveRelatedFolder_Clicked;

			_folders = new TreeList(false) { Label = "Folders", Enabled = false };
			_folders.NodeExpanded += FolderExpanded;
			_folders.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == nameof(TreeList.SelectedNode))
				{
					UpdateButtons();
				}
			};

			_selectContactsFolder = new Button { Label = "Use as contacts folder", Enabled = false, IsWide = true };
			_selectContactsFolder.Clicked += SelectedContactsFolder_Clicked;

			_addRelatedFolder = new Button { Label = "Add to related data folders", Enabled = false, IsWide = true, Visible = UcEnvironment.IsRelatedDataEnabled };
			_addRelatedFolder.Clicked += AddRelatedFolder_Clicked;

			_error = new Tip();

			// The related-folder list and its two buttons are placed in Controls only when related
			// data is enabled at construction time.
			if (UcEnvironment.IsRelatedDataEnabled)
			{
				_controls = new BaseControl[]{
					_profile,
					_store,
					_contactsFolder,
					_relatedFolders,
					_removeRelatedFolder,
					_folders,
					_selectContactsFolder,
					_addRelatedFolder,
					_error
				};
			}
			else
			{
				_controls = new BaseControl[]{
					_profile,
					_store,
					_contactsFolder,
					_folders,
					_selectContactsFolder,
					_error
				};
			}

			// AddProfiles is async void, so the constructor returns before profiles arrive, and
			// any failure is shown in _error instead of being thrown.
			AddProfiles();
		}

		/// <summary>
		/// Adds the selected tree folder to the related list using its tree path as the label,
		/// unless a folder with the same Id is already listed; duplicates are matched by Id, not by
		/// label.
		/// </summary>
		private void AddRelatedFolder_Clicked(object sender, EventArgs e)
		{
			var folder = _folders.SelectedNode?.Value as Common.Folder;
			if (folder != null && !_relatedFolders.Items.Any(li => (li.Value as Common.Folder).Id == folder.Id))
			{
				_relatedFolders.Items.Add(new OptionList.ListItem(folder, _folders.SelectedNode.Path, selected: true, owner: _relatedFolders));
				UpdateButtons();
			}
		}

		/// <summary>
		/// Recomputes all three buttons from the current selections. Placeholder nodes carry a null
		/// value, so selecting one enables neither folder button, and Add also requires the folder
		/// to be absent from the related list.
		/// </summary>
		private void UpdateButtons()
		{
			_selectContactsFolder.Enabled = _folders.SelectedNode?.Value is Common.Folder;
			var folder = _folders.SelectedNode?.Value as Common.Folder;
			_addRelatedFolder.Enabled = folder != null && !_relatedFolders.Items.Any(li => (li.Value as Common.Folder)?.Id == folder.Id);
			_removeRelatedFolder.Enabled = _relatedFolders.HighlightedItem?.Value is Common.Folder;
		}

		private void RemoveRelatedFolder_Clicked(object sender, EventArgs e)
		{
			_relatedFolders.Items.Remove(_relatedFolders.HighlightedItem);
			UpdateButtons();
		}

		private void SelectedContactsFolder_Clicked(object sender, EventArgs e)
		{
			var folder = _folders.SelectedNode?.Value as Common.Folder;
			_currentSettings.ContactsFolderId = folder.Id;
			_contactsFolder.Value = _folders.SelectedNode?.Path;
		}

		/// <summary>
		/// A node that still has its placeholder child "path\." has never been expanded, so the
		/// placeholder is removed and the real subfolders are fetched; later expansions find no
		/// placeholder and skip the fetch.
		/// </summary>
		private async void FolderExpanded(object sender, TreeList.TreeNodeEventArgs e)
		{
			if (e.Node?.Value is Common.Folder f
				&& _folders.Nodes.Any(n => n.Path == e.Node.Path + "\\."))
			{
				_folders.TryRemoveNode(e.Node.Path + "\\.");
				await AddFolders(_store.Text, e.Node).ConfigureAwait(true);
			}
		}

		/// <summary>
		/// Preselects the profile whose name matches the saved one (case-insensitive), or the
		/// default profile when none is saved; that selection raises ProfileSelected and continues
		/// the chain.
		/// </summary>
		private async void AddProfiles()
		{
			try
			{
				_profile.Items.Clear();
				foreach (OutlookProfile p in await Task.Run(() => _session.GetProfiles()).ConfigureAwait(true))
				{
					_profile
						.Items
						.Add(new OptionList.ListItem(value: p, label: p.Name, owner: _profile));
				}
				var defaultProfile = _profile.Items.FirstOrDefault(p => string.IsNullOrEmpty(_currentSettings.Profile) ? ((OutlookProfile)p.Value).IsDefault : p.Label.Equals(_currentSettings.Profile, StringComparison.OrdinalIgnoreCase));
				if (defaultProfile is not null)
				{
					defaultProfile.Selected = true;
				}
			}
			catch (AggregateException ex) when (ex.GetBaseException().InnerException is FileNotFoundException fileNotFound && fileNotFound.FileName == null)
			{
				// Reached when the base exception wraps a FileNotFoundException with no file name,
				// which is reported to the user as Outlook (Classic) not being installed.
				Logger.Exception(ex);
				_error.Value = "Could not initialize. Are you sure you have Outlook (Classic) installed? If not, try using the Outlook People addin instead.";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				// For an AggregateException the base exception's message is shown; otherwise the
				// exception's own message is used.
				var message = (ex as AggregateException)?.GetBaseException()?.Message ?? ex.Message;
				_error.Value = $"Could not get profiles: {message}";
			}
		}

		/// <summary>
		/// Deselecting disables the dependent controls, while selecting loads the stores for that
		/// profile's label and only then enables the store list.
		/// </summary>
		private async void ProfileSelected(object sender, OptionList.ListItemChangedEventArgs e)
		{
			if (!e.Item.Selected)
			{
				_contactsFolder.Enabled = _relatedFolders.Enabled = _store.Enabled = false;
				return;
			}
			await AddStores(e.Item.Label).ConfigureAwait(true);
			_store.Enabled = true;
		}

		/// <summary>
		/// Logs on on a worker thread and, if no contacts folder is configured yet, first stores
		/// the default Contacts folder's Id. Then it preselects the store whose Id ordinally
		/// matches the saved StoreId, or the default store when none is saved, which fires
		/// StoreSelected.
		/// </summary>
		private async Task AddStores(string profile)
		{
			try
			{
				var stores = await Task.Run(() =>
				{
					_session.Logon(profile);
					if (string.IsNullOrEmpty(_currentSettings.ContactsFolderId))
					{
						_currentSettings.ContactsFolderId = _session.GetDefaultFolderId((long)Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
					}
					return _session.GetStores();
				}).ConfigureAwait(true);
				_error.Value = "";
				_store.Items.Clear();
				foreach (Store store in stores)
				{
					_store.Items.Add(new OptionList.ListItem(value: store, label: store.Name, owner: _store));
				}
				var defaultStore = _store.Items.FirstOrDefault(st => string.IsNullOrEmpty(_currentSettings.StoreId) ? ((Store)st.Value).IsDefault : ((Store)st.Value).Id.Equals(_currentSettings.StoreId, StringComparison.Ordinal));
				if (defaultStore is not null)
				{
					defaultStore.Selected = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				var message = (ex as AggregateException)?.GetBaseException()?.Message ?? ex.Message;
				_error.Value = $"Could not get stores: {message}";
			}
		}

		/// <summary>
		/// Clears the tree and the related list, loads the top-level folders, then shows the
		/// configured contacts folder and re-adds the configured related folders found in this
		/// store.
		/// </summary>
		private async void StoreSelected(object sender, OptionList.ListItemChangedEventArgs e)
		{
			try
			{
				if (!e.Item.Selected)
				{
					_contactsFolder.Enabled = false;
					_relatedFolders.Enabled = false;
					return;
				}
				_error.Value = "";
				_folders.ClearNodes();
				_relatedFolders.Items.Clear();
				await AddFolders(e.Item.Label).ConfigureAwait(true);
				_folders.Enabled = true;
				// When the saved contacts folder is not found in this store, the text box is left
				// empty.
				_contactsFolder.Value = _session.LookForFolder((_store.Value as Store).Id, _currentSettings.ContactsFolderId)?.Name;
				AddConfiguredRelatedFolders();
				_relatedFolders.Enabled = true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				var message = (ex as AggregateException)?.GetBaseException()?.Message ?? ex.Message;
				_error.Value = $"Could not get folders: {message}";
			}
		}

		/// <summary>
		/// Saved related folders not found in the selected store are left out of the list, so the
		/// next SaveConfig drops them from the settings.
		/// </summary>
		private void AddConfiguredRelatedFolders()
		{
			foreach (var f in _currentSettings.RelatedDataFolders)
			{
				var folder = _session.LookForFolder((_store.Value as Store).Id, f.Id);
				if(folder is not null)
				{
					_relatedFolders.Items.Add(new OptionList.ListItem(folder, folder.Name, selected: true, owner: _relatedFolders));
				}
			}
		}

		/// <summary>
		/// With no parent node, paths start at the folder name. Example: parent path "Inbox" and
		/// subfolder "Clients" produce node "Inbox\Clients" plus the placeholder "Inbox\Clients\.",
		/// which lets the node show as expandable.
		/// </summary>
		private async Task AddFolders(string storeName, TreeList.TreeNode parentNode = null)
		{
			try
			{
				var parentFolderId = (parentNode?.Value as Common.Folder)?.Id;
				var parentFolder = parentNode?.Path;
				foreach (Common.Folder folder in await Task.Run(() => _session.GetSubFolders(storeName, parentFolderId)).ConfigureAwait(true))
				{
					var path = $"{(string.IsNullOrEmpty(parentFolder) ? "" : parentFolder + @"\")}{folder.Name}";
					_folders.AddOrReplaceNode(path, folder, false);
					//Fake a child node to enable the expansion of the parent node
					_folders.AddOrReplaceNode($"{path}\\.", null, false);
				}
			}
			catch (TargetInvocationException ex) when (ex.InnerException is COMException ce && ce.HResult == -2147221233)
			{
				// A COMException with this HResult, wrapped in a TargetInvocationException, is
				// reported as a missing folder without being logged.
				_error.Value = "Folder not found";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				var message = (ex as AggregateException)?.GetBaseException()?.Message ?? ex.Message;
				_error.Value = $"Could not get folders: {message}";
			}
		}

		public override BaseControl[] Controls => _controls;

		/// <summary>
		/// Replaces the working settings, then selects the saved profile if the profiles are
		/// already loaded; if AddProfiles finishes later, it reads these same settings itself.
		/// </summary>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			var currentSettings = await OutlookSettings.LoadAsync(storage ?? throw new ArgumentNullException(nameof(storage))).ConfigureAwait(true);
			_currentSettings = currentSettings;
			var defaultProfile = _profile.Items.FirstOrDefault(p => p.Label.Equals(_currentSettings.Profile, StringComparison.OrdinalIgnoreCase));
			if (defaultProfile is not null)
			{
				defaultProfile.Selected = true;
			}
		}

		/// <summary>
		/// Falls back to the raw profile value when it is not an OutlookProfile. With a store
		/// selected, its Id and the current related list are saved, and ContactsFolderId keeps its
		/// last value from the button or AddStores; with no store selected, all three are cleared.
		/// </summary>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.Profile = _profile.Value is OutlookProfile op ? op.Name : (string)_profile.Value;
			if (_store.SelectedIndices.Length > 0)
			{
				var store = _store.Items[_store.SelectedIndices[0]].Value as Store;
				_currentSettings.StoreId = store?.Id;
				_currentSettings.RelatedDataFolders = _relatedFolders.Items.Select(li => (Common.Folder)li.Value).ToArray();
			}
			else
			{
				_currentSettings.StoreId = "";
				_currentSettings.ContactsFolderId = "";
				_currentSettings.RelatedDataFolders = [];
			}
			return _currentSettings.SaveTo(storage);
		}
	}
}
