/*
 * Builds a settings page for a Dynamics 365 connection and keeps a loaded Settings object in step
 * with the controls on that page. LoadConfig must run first: it reads Settings from storage, seeds
 * each list with only the saved values, and creates a WebApiClient when a client id is stored.
 * From there the user enters a GUID client id and signs in, the organization list is filled,
 * picking an organization rebuilds the client and loads its app modules, and "List entities"
 * fetches entity definitions. Selections are written straight into the Organization, AppModule,
 * Entity and Attribute objects held by _currentSettings, and SaveConfig writes that object back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CrmAddin.Dynamics365Crm.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

using Microsoft.Identity.Client;

using Newtonsoft.Json;

namespace CrmAddin.Dynamics365Crm
{
	/// <summary>
	/// Most handlers read _currentSettings without a null check, so they assume LoadConfig has
	/// already completed.
	/// </summary>
	public class Config : CrmConfiguration, IDisposable
	{

		#region UI Controls

		readonly List<BaseControl> _controls = new List<BaseControl>();
		TextBox _clientId;
		Tip _tip;
		Button _listOrgs;
		Button _cancelAuth;
		OptionList _organisation;
		OptionList _appModule;
		Button _listEntities;
		Progress _progress;
		OptionList _entities;
		OptionList _searchMode;
		Tip _selectedEntity;
		OptionList _enabledFields;
		Button _selectAllFields;
		Button _selectNoFields;

		#endregion UI Controls

		Settings _currentSettings;
		WebApiClient _client;
		CancellationTokenSource _authCanceller;
		/// <summary>
		/// Placeholder "(none)" entry that ListAppModulesAsync keeps first in the app module list;
		/// it is matched by id against the saved module like any real one.
		/// </summary>
		private readonly AppModule NoneAppModule = new AppModule { AppModuleId = "", IsDefault = false, Name = "(none)" };

		#region constructors

		public Config(ICrmAddin addin) : base(addin)
		{
			if (addin == null)
				throw new ArgumentNullException(nameof(addin));
			CreateControls();
		}

		#endregion

		#region public properties

		/// <summary>
		/// The setter stores the hint and rewrites the tip; UpdateTip shows the same text when the
		/// settings raise LoginHintChanged.
		/// </summary>
		public string LoginHint
		{
			get => _currentSettings.LoginHint;
			set
			{
				_currentSettings.LoginHint = value;
				if (!string.IsNullOrEmpty(value))
				{
					_tip.Value = $"User: {value}";
				}
				else
				{
					_tip.Value = "Authorization required";
				}
			}
		}

		public override BaseControl[] Controls => _controls.ToArray();

		#endregion public properties

		private void CreateControls()
		{
			_clientId = new TextBox { Label = "Client id" };
			// "List organizations" stays disabled unless the text parses as a GUID, and only text
			// that parses is copied into the settings, so invalid input leaves the previous
			// ClientId in place.
			_clientId.PropertyChanged += (sender, e) =>
											  {
												  if (e.PropertyName.Equals("Value", StringComparison.Ordinal))
												  {
													  _listOrgs.Enabled = false;
													  if (Guid.TryParse(_clientId.Value, out var _))
													  {
														  _currentSettings.ClientId = _clientId.Value;
														  _listOrgs.Enabled = true;
													  }
												  }
											  };

			_listOrgs = new Button { Label = "List organizations" };
			_listOrgs.Clicked += ListOrgs_Clicked;

			_cancelAuth = new Button { Label = "Cancel", Visible = false, Enabled = false };
			// Cancels the token passed to SelectAccountAsync in ListOrgs_Clicked, which ends an
			// interactive sign-in in progress.
			_cancelAuth.Clicked +=
				delegate
				{
					_authCanceller?.Cancel();
				};

			_tip = new Tip { Value = "Authorization required" };

			_organisation = new OptionList(Enumerable.Empty<Organization>()) { Label = "Organization", ListType = OptionList.OptionListType.DropDown };
			_organisation.ItemSelectedChanged += Organisation_ItemSelectedChanged;

			_appModule = new OptionList(new[] { NoneAppModule }) { Label = "App module", ListType = OptionList.OptionListType.DropDown };
			_appModule.ItemSelectedChanged += AppModule_ItemSelectedChanged;

			_searchMode = new OptionList(Enumerable.Empty<OptionList.ListItem>()) { Label = "Telephone search", ListType = OptionList.OptionListType.DropDown };
			// Adds one entry per TelephoneSearchMode value, preselecting Default; LoadConfig later
			// overwrites this with the saved mode.
			foreach (TelephoneSearchMode mode in Enum.GetValues(typeof(TelephoneSearchMode)))
			{
				_searchMode.Items.Add(new OptionList.ListItem(mode, mode.GetDescription(), mode == TelephoneSearchMode.Default, _searchMode));
			}
			_searchMode.ItemSelectedChanged += (sender, e) =>
													   {
														   if (e.Item.Selected && e.Item.Value is TelephoneSearchMode mode)
														   {
															   _currentSettings.SearchMode = mode;
														   }
													   };

			_listEntities = new Button { Label = "List entities", Enabled = false };
			_listEntities.Clicked += ListEntities_Clicked;

			_progress = new Progress { Visible = false, Indeterminate = true, Max = 100 };

			// The constructor calls this before LoadConfig, so _currentSettings is still null here
			// and the entity list starts empty until LoadConfig fills it.
			_entities = new OptionList(_currentSettings?.Entities ?? Enumerable.Empty<Entity>()) { Label = "Entities", ListType = OptionList.OptionListType.MultiSelect, Enabled = true };

			_selectedEntity = new Tip { Value = "(Select an entity to choose enabled telephone fields)", IsSubHeading = true };
			_enabledFields = new OptionList(Enumerable.Empty<Api.Attribute>()) { Label = "Enabled fields", ListType = OptionList.OptionListType.MultiSelect, Enabled = false };
			// Ticking a field sets EnabledForSearch on the Attribute object itself, so the change
			// lives in the entity held by the settings.
			_enabledFields.ItemSelectedChanged += (sender, e) =>
														   {
															   if (e.Item.Value is Api.Attribute attr)
															   {
																   attr.EnabledForSearch = e.Item.Selected;
															   }
														   };

			_selectAllFields = new Button { Label = "All", Enabled = false };
			_selectAllFields.Clicked +=
				(sender, e) =>
				{
					try
					{
						// Errors raised by the list while selecting are logged rather than
						// escaping the click handler.
						_enabledFields.SelectedValues = _enabledFields.Items.Select(i => i.Value).ToArray();
					}
					catch (Exception ex)
					{
						Logger.Exception(ex);
					}
				};

			_selectNoFields = new Button { Label = "None", Enabled = false };
			_selectNoFields.Clicked +=
				(sender, e) =>
				{
					try
					{
						_enabledFields.SelectedValues = Array.Empty<Entity>();
					}
					catch (Exception ex)
					{
						Logger.Exception(ex);
					}
				};

			if (_currentSettings?.Entities == null)
			{
				_entities.SelectedValues = _entities.Items.Select(li => li.Value).ToArray();
			}
			else
			{
				foreach (var entity in _currentSettings.Entities.Where(e => e.Enabled))
				{
					// Saved entities are matched to list items by comparing display text, ordinal
					// and case-sensitive.
					if (_entities.Items.FirstOrDefault(i => i.Label.Equals(entity.ToString(), StringComparison.Ordinal)) is OptionList.ListItem item)
					{
						item.Selected = true;
					}
				}
			}
			_entities.ItemSelectedChanged += (sender, e) =>
													  {
														  if (e.Item.Value is Entity ent)
														  {
															  ent.Enabled = e.Item.Selected;
														  }
													  };
			// When an entity is highlighted, the field list is rebuilt from its attributes whose
			// FormatName value is "Phone", sorted by display text, each preselected from
			// EnabledForSearch. Clearing the highlight empties the field list and disables it
			// along with its All and None buttons.
			_entities.PropertyChanged += (sender, e) =>
												  {
													  if ("HighlightedItem" == e.PropertyName)
													  {
														  if (_entities.HighlightedItem?.Value is Entity entity)
														  {
															  _selectedEntity.Value = "Telephone fields for " + entity.ToString();
															  _enabledFields.Items.Clear();
															  foreach (var attr in entity.Attributes.Where(a => "Phone".Equals(a.FormatName?.Value, StringComparison.Ordinal)).OrderBy(a => a.ToString()))
															  {
																  _enabledFields.Items.Add(new OptionList.ListItem(attr, attr.ToString(), attr.EnabledForSearch, _enabledFields));
															  }
															  _enabledFields.Enabled = _selectAllFields.Enabled = _selectNoFields.Enabled = true;
														  }
														  else
														  {
															  _enabledFields.Items.Clear();
															  _selectedEntity.Value = "(Select an entity to choose enabled telephone fields)";
															  _enabledFields.Enabled = _selectAllFields.Enabled = _selectNoFields.Enabled = false;
														  }
													  }
												  };

			// Controls returns a copy of this list, so this order is the order the host receives.
			_controls.AddRange(new BaseControl[]
			{
				_clientId, _listOrgs, _cancelAuth, _tip, _organisation, _appModule, _searchMode,
				_listEntities, _progress, _entities,
				_selectedEntity, _enabledFields, _selectAllFields, _selectNoFields
			});
		}

		/// <summary>
		/// Fetches all entity definitions, skips the "Phone Calls" entity, and then replaces the
		/// saved entity list with the fetched one. Each entity keeps the Enabled flag of a saved
		/// entity with the same LogicalName, and unknown entities default to enabled. For example,
		/// a saved "account" marked disabled comes back unticked, while a new entity comes back
		/// ticked. If the call fails, the saved list is left unchanged and both buttons are enabled
		/// again.
		/// </summary>
		private async void ListEntities_Clicked(object sender, EventArgs e)
		{
			_listEntities.Enabled = _entities.Enabled = _enabledFields.Enabled = false;
			_entities.Items.Clear();
			_entities.HighlightedItem = null;
			_progress.Visible = true;
			try
			{
				// Awaiting with ConfigureAwait(true) resumes on the captured context, so the
				// control updates that follow run there.
				var ents = await _client.DefineNamedEntitiesAsync(Enumerable.Empty<string>()).ConfigureAwait(true);
				foreach (var entity in ents)
				{
					if ("Phone Calls".Equals(entity.DisplayName))
						continue;

					entity.Enabled = _currentSettings?.Entities?.FirstOrDefault(ent => ent.LogicalName.Equals(entity.LogicalName, StringComparison.Ordinal))?.Enabled ?? true;
					_entities.Items.Add(new OptionList.ListItem(entity, entity.ToString(), entity.Enabled, _entities));
				}
				_currentSettings.Entities = ents;
			}
			catch (MsalException ex)
			{
				// MSAL reports a user cancel with this error code. Other codes are shown with
				// underscores turned into spaces, so "invalid_grant" becomes "Error: invalid
				// grant".
				if (ex.ErrorCode == "authentication_canceled")
				{
					_tip.Value = "Authentication cancelled";
				}
				else
				{
					_tip.Value = "Error: " + ex.ErrorCode.Replace('_', ' ');
					Logger.Exception(ex);
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_tip.Value = ex.Message;
			}
			_progress.Visible = false;
			_listEntities.Enabled = _entities.Enabled = true;
		}

		private void AppModule_ItemSelectedChanged(object sender, OptionList.ListItemChangedEventArgs e)
		{
			if (e.Item.Selected)
			{
				_currentSettings.UnifiedInterface = e.Item.Value as AppModule;
			}
		}

		/// <summary>
		/// Only a selection, not a deselection, triggers work. The old client is disposed and a new
		/// one is built over the updated settings before app modules are loaded, and entity listing
		/// is enabled only after that succeeds. ListAppModulesAsync disables both lists first, so
		/// each catch turns them back on; a cancelled task is logged without changing the tip.
		/// </summary>
		private async void Organisation_ItemSelectedChanged(object sender, OptionList.ListItemChangedEventArgs e)
		{
			try
			{
				if (e.Item.Selected)
				{
					_currentSettings.Organisation = e.Item.Value as Organization;
					_client?.Dispose();
					_client = new WebApiClient(((CrmAddinBase) Addin).CreateLoggingHttpHandler, _currentSettings);
					await ListAppModulesAsync().ConfigureAwait(true);
					_listEntities.Enabled = true;
				}
			}
			catch (TaskCanceledException ex)
			{
				Logger.Exception(ex);
				_appModule.Enabled = true;
				_organisation.Enabled = true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_tip.Value = ex.Message;
				_appModule.Enabled = true;
				_organisation.Enabled = true;
			}
		}

		/// <summary>
		/// Rebuilds the app module list with "(none)" first, preselecting any module whose id
		/// matches the saved one. If nothing matched, the module flagged IsDefault is chosen, or
		/// "(none)" if there is none. For example, if the saved id is missing from a new
		/// organization and no module is default, "(none)" is selected and saved. Exceptions
		/// propagate to the caller, which re-enables the lists.
		/// </summary>
		private async Task ListAppModulesAsync()
		{
			_organisation.Enabled = false;
			_appModule.Enabled = false;
			_appModule.Items.Clear();
			_appModule.Items.Add(new OptionList.ListItem(NoneAppModule, NoneAppModule.ToString(), NoneAppModule.AppModuleId.Equals(_currentSettings.UnifiedInterface?.AppModuleId, StringComparison.Ordinal), _appModule));
			var modules = await _client.GetAppModulesAsync().ConfigureAwait(true);
			foreach (var module in modules)
			{
				_appModule.Items.Add(new OptionList.ListItem(module, module.ToString(), module.AppModuleId.Equals(_currentSettings.UnifiedInterface?.AppModuleId, StringComparison.Ordinal), _appModule));
			}
			if (_appModule.SelectedValues.Length == 0)
			{
				_currentSettings.UnifiedInterface = modules.FirstOrDefault(m => m.IsDefault) ?? _appModule.Items[0].Value as AppModule;
				_appModule.SelectedValues = new object[] { _currentSettings.UnifiedInterface };
			}
			_appModule.Enabled = true;
			_organisation.Enabled = true;
		}

		/// <summary>
		/// Runs as async void, launched without await from ListOrgs_Clicked, so exceptions here do
		/// not reach that method's catches; only HttpRequestException is handled locally.
		/// </summary>
		private async void FillAndSelectOrganisations()
		{
			try
			{
				_organisation.Enabled = false;
				_organisation.Items.Clear();
				var orgs = await _client.GetInstancesAsync().ConfigureAwait(true);
				foreach (var org in orgs)
				{
					_organisation.Items.Add(new OptionList.ListItem(org, org.ToString(), org.Id.Equals(_currentSettings.Organisation?.Id, StringComparison.Ordinal), _organisation));
				}
				_organisation.Enabled = true;
				if (_organisation.SelectedIndices.Length > 0)
				{
					// The saved organization was added already selected, so the handler is called
					// directly with that item to build the client and load app modules.
					Organisation_ItemSelectedChanged(this, new OptionList.ListItemChangedEventArgs(_organisation.Items[_organisation.SelectedIndices[0]]));
				}
				else if (_organisation.Items.Count > 0)
				{
					// Selecting the first organization is expected to raise ItemSelectedChanged,
					// which builds the client and loads app modules. An empty list selects
					// nothing.
					_organisation.SelectedIndices = new int[1];
				}
			}
			catch (System.Net.Http.HttpRequestException ex)
			{
				_tip.Value = $"Error: {ex.Message}";
				Logger.Exception(ex);
			}
		}

		/// <summary>
		/// Subscribed to LoginHintChanged in LoadConfig so that a hint set during sign-in updates
		/// the tip.
		/// </summary>
		private void UpdateTip(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(_currentSettings.LoginHint))
			{
				_tip.Value = $"User: {_currentSettings.LoginHint}";
			}
			else
			{
				_tip.Value = "Authorization required";
			}
		}

		/// <summary>
		/// Swaps "List organizations" for "Cancel" while sign-in runs and builds a fresh client
		/// over the current settings. The token cache is cleared before the cancellable account
		/// selection. After sign-in succeeds, the tip is refreshed and organization loading starts.
		/// The finally block restores the buttons and disposes the cancellation source on every
		/// path.
		/// </summary>
		private async void ListOrgs_Clicked(object sender, EventArgs e)
		{
			try
			{
				_listOrgs.Visible = false;
				_listOrgs.Enabled = false;
				_cancelAuth.Visible = true;
				_cancelAuth.Enabled = true;
				_authCanceller = new CancellationTokenSource();
				_client = new WebApiClient(((CrmAddinBase) Addin).CreateLoggingHttpHandler, _currentSettings);

				await _client.ClearCache().ConfigureAwait(true);
				await _client.SelectAccountAsync(_authCanceller.Token).ConfigureAwait(true);

				UpdateTip(sender, e);
				FillAndSelectOrganisations();
			}
			catch (MsalException ex)
			{
				if (ex.ErrorCode == "authentication_canceled")
				{
					_tip.Value = "Authentication cancelled";
				}
				else
				{
					_tip.Value = "Error: " + ex.ErrorCode.Replace('_', ' ');
					Logger.Exception(ex);
				}
			}
			catch (OperationCanceledException)
			{
				_tip.Value = "Authentication cancelled";
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_tip.Value = ex.Message;
			}
			finally
			{
				_cancelAuth.Visible = false;
				_cancelAuth.Enabled = false;
				_authCanceller?.Dispose();
				_listOrgs.Visible = true;
				_listOrgs.Enabled = true;
			}
		}

		#region implementation of CrmConfiguration

		/// <summary>
		/// Each list is seeded with only the saved organization, app module and entities, so the
		/// page shows the stored choices without any network call. When nothing is stored, the
		/// add-in's default entities that are enabled are used and written back into the settings.
		/// </summary>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException(nameof(storage));

			_currentSettings = await Settings.LoadAsync(storage).ConfigureAwait(true);
			_currentSettings.LoginHintChanged += UpdateTip;
			_organisation.Items.Clear();
			_appModule.Items.Clear();
			_entities.Items.Clear();
			if (_currentSettings?.Organisation != null)
			{
				_organisation.Items.Add(new OptionList.ListItem(_currentSettings.Organisation, _currentSettings.Organisation.ToString(), true, _organisation));
				_listEntities.Enabled = true;
			}
			if (_currentSettings?.UnifiedInterface != null)
			{
				_appModule.Items.Add(new OptionList.ListItem(_currentSettings.UnifiedInterface, _currentSettings.UnifiedInterface.ToString(), true, _appModule));
			}

			if (_currentSettings?.Entities != null)
			{
				foreach (var entity in _currentSettings.Entities)
				{
					_entities.Items.Add(new OptionList.ListItem(entity, entity.ToString(), entity.Enabled, _entities));
				}
			}
			else
			{
				foreach (var entity in ((Dynamics365Addin)Addin).DefaultEntities)
				{
					if (entity.Enabled)
					{
						_entities.Items.Add(new OptionList.ListItem(entity, entity.ToString(), entity.Enabled, _entities));
					}
				}
				if (_currentSettings != null)
				{
					_currentSettings.Entities = _entities.Items.Select(li => li.Value as Entity);
				}
			}

			// A stored but empty client id is replaced by the branding default, and the text box
			// is left blank; a non-empty id is shown in the box. A client is created in both
			// cases.
			if (_currentSettings?.ClientId != null)
			{
				if (string.IsNullOrEmpty(_currentSettings.ClientId))
				{
					_currentSettings.ClientId = Branding.Current.TryGetStringOrDefault("CrmDynamics365CrmOAuthClientIdString", "00000000-0000-0000-0000-000000000000");
				}
				else
				{
					_clientId.Value = _currentSettings.ClientId;
				}
				_client = new WebApiClient(((CrmAddinBase) Addin).CreateLoggingHttpHandler, _currentSettings);
			}
			_searchMode.Value = _currentSettings?.SearchMode ?? TelephoneSearchMode.Default;
			// Goes through the LoginHint setter, so the tip is refreshed along with the stored
			// value.
			LoginHint = _currentSettings?.LoginHint ?? "";
		}

		/// <summary>
		/// Writes whatever the controls have changed in _currentSettings; requires LoadConfig to
		/// have run.
		/// </summary>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			return _currentSettings.SaveTo(storage);
		}

		#endregion implementation of CrmConfiguration

		#region IDisposable Support
		private bool disposedValue = false;

		/// <summary>
		/// Only the web client is released here; the cancellation source is disposed in
		/// ListOrgs_Clicked. The flag makes repeated calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					_client?.Dispose();
				}

				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
