/*
 * Builds the settings form for the addin and moves values between its controls and a
 * RecruitNowCockpitSettings object. LoadConfig reads stored settings into the URL, key and entity
 * fields, then, if both URL and key are set, creates the API client in the background; the "Get
 * options" button does the same on demand. A new client fills the owner list, and selecting an
 * owner fetches that user's record to fill the departments. Highlighting an entity reloads its
 * categories, and choosing a category or sub-category writes its name into that entity's fields of
 * _currentSettings. SaveConfig copies the remaining control values in and persists the whole
 * object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.RecruitNowCockpit.Api;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RecruitNowCockpit
{
	/// <summary>
	/// Configuration control for the RecruitNow addin.
	/// </summary>
	public class RncConfig : CrmConfiguration
	{
		/// <summary>
		/// Returns the addin's configuration controls.
		/// </summary>
		public override BaseControl[] Controls => _controls.ToArray();

		/// <summary>
		/// CreateControls fills this list in display order, and Controls hands out a new array copy
		/// on each read.
		/// </summary>
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		
		private TextBox _url;

		private TextBox _apiKey;

		private Button _getOptions;

		private Tip _apiError;

		private Tip _newRecordsHeader;

		private OptionList _owners;

		private OptionList _departments;

		private Tip _callActivityHeader;

		private OptionList _categories;

		private OptionList _subCategories;

		private OptionList _enabledEntityNames;

        /// <summary>
        /// Written by SaveConfig and the selection handlers, but only created in LoadConfig. The
        /// handlers that dereference it without ?. therefore need LoadConfig to have run first.
        /// </summary>
        private RecruitNowCockpitSettings _currentSettings;

		/// <summary>
		/// Set only when InitializeClientAsync succeeds; a failed attempt keeps the previous
		/// client. Its Users, Departments and ContactMomentCategories feed the option lists, and it
		/// is null until the first success.
		/// </summary>
		private RncApiClient _client;

		/// <summary>
		/// Constructor.
		/// </summary>
		public RncConfig(RecruitNowCockpitAddin addin): base(addin)
		{
			// Controls are built before any settings exist, so the entity grid starts with every
			// supported record type selected.
			CreateControls();
		}


		/// <summary>
		/// Persists the config.
		/// </summary>
		/// <param name="storage">Storage provider.</param>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// Category and sub-category names are not copied here, because the selection handlers
			// already wrote them into _currentSettings when the user picked them.
			_currentSettings.Url = _url.Value;
			_currentSettings.ApiKey = _apiKey.Value;
			_currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			// Owner and department are stored by their displayed text. When the lists are
			// refilled, they are matched back to items by label, ignoring case.
			_currentSettings.DepartmentName = _departments.Text;
			_currentSettings.OwnerName = _owners.Text;

            return _currentSettings.SaveTo(storage);
		}

		/// <summary>
		/// Restores a persisted config.
		/// </summary>
		/// <param name="storage">Storage provider.</param>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
            // A null storage yields default settings, so the form still opens with empty fields
            // instead of failing.
            if (storage == null)
            {
                _currentSettings = new RecruitNowCockpitSettings();
            }
            else
            {
                _currentSettings = await RecruitNowCockpitSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _url.Value = _currentSettings.Url;
			_apiKey.Value = _currentSettings.ApiKey;

			// A null stored list means every supported record type is enabled.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? RecruitNowCockpitAddin.SupportedRecordTypeNames;

			if (!String.IsNullOrEmpty(_url.Value) && !String.IsNullOrEmpty(_apiKey.Value))
			{
				// This task is not awaited, so LoadConfig returns before the owner and category
				// lists are filled. InitializeClientAsync catches its own errors, so the first
				// entity is highlighted even after a failure, and its categories load from
				// whatever client is present.
				Task.Run(async () =>
				{
					await InitializeClientAsync().ConfigureAwait(false);
					_enabledEntityNames.HighlightedItem = _enabledEntityNames.Items[0];
				});
			}
		}

		private void CreateControls()
		{
			_url = new TextBox {Label = "URL"};
			_apiKey = new TextBox {Label = "API key", IsPassword = true};
			_getOptions = new Button {Label = "Get options"};
			_getOptions.Clicked += GetOptions;
			_apiError = new Tip {IsSubHeading = true};
            _callActivityHeader = new Tip {IsSubHeading = true, Value = "Call activity logging options"};
			_categories = new OptionList(Enumerable.Empty<ContactMomentCategory>()) {ListType = OptionList.OptionListType.SelectionBox, Label = "Category"};
			_categories.ItemSelectedChanged += CategorySelected;
            _subCategories = new OptionList(Enumerable.Empty<CockpitIdNamePair>()) {ListType = OptionList.OptionListType.SelectionBox, Label = "Sub-category"};
            _subCategories.ItemSelectedChanged += SubCategorySelected;
            _newRecordsHeader = new Tip {IsSubHeading = true, Value = "Owner of created records"};
            _owners = new OptionList(Enumerable.Empty<CockpitIdNamePair>()) {Label = "Owner", ListType = OptionList.OptionListType.SelectionBox};
            _owners.ItemSelectedChanged += OwnerSelected;
            _departments = new OptionList(Enumerable.Empty<CockpitIdNamePair>()) {Label = "Department", ListType = OptionList.OptionListType.SelectionBox};
            _enabledEntityNames = new OptionList(RecruitNowCockpitAddin.SupportedRecordTypeNames) {Label = "Entities", ListType = OptionList.OptionListType.Grid};
			// Changing the highlighted entity relabels the call-activity header and reloads that
			// entity's categories. This is how category choices are kept separately for each
			// entity.
			_enabledEntityNames.PropertyChanged += (sender, e) =>
			{
				if (nameof(OptionList.HighlightedItem) == e.PropertyName)
				{
					_callActivityHeader.Value = $"Call activity logging options - {_enabledEntityNames.HighlightedItem.Label}";
					HighlightedEntityChanged(_enabledEntityNames.HighlightedItem?.Value as string);
				}
			};
			// _currentSettings is still null when this runs from the constructor, so the fallback
			// list is used.
			_enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? RecruitNowCockpitAddin.SupportedRecordTypeNames;

			_controls.Clear();
			_controls.AddRange(new BaseControl[] {_url, _apiKey, _getOptions, _apiError, _enabledEntityNames, _callActivityHeader,
                _categories, _subCategories, _newRecordsHeader, _owners, _departments});
		}

		/// <summary>
		/// Async void event handler. ConfigureAwait(true) resumes on the caller's context so the
		/// controls are updated there, and the first entity is highlighted again on failure too,
		/// which refreshes the category lists.
		/// </summary>
		private async void GetOptions(object sender, EventArgs e)
		{
			if (await InitializeClientAsync().ConfigureAwait(true))
			{
				_apiError.Value = "Successfully retrieved categories, users, and departments.";
			}
			_enabledEntityNames.HighlightedItem = _enabledEntityNames.Items[0];
		}

		private async void OwnerSelected(object sender, OptionList.ListItemChangedEventArgs e)
		{
			// Only reacts when an item becomes selected, not on deselection, and ignores items
			// whose value is not an id/name pair.
			if (!(e.Item.Selected && e.Item.Value is CockpitIdNamePair user)) return;

			try
			{
				// The cached users carry only an id and a name, so the full user record is fetched
				// to learn which departments belong to the user.
				var json = await _client.GetAsync("users", user.Id).ConfigureAwait(true);
				_departments.Items.Clear();

                // This lazy query is evaluated again for each department tested by Contains below.
                var userDeptIds = json.SelectTokens("departments[*].id").Select(t => (string) t);
				foreach (var dept in _client.Departments.Where(d => userDeptIds.Contains(d.Id)))
				{
					var item = new OptionList.ListItem(dept, dept.Name, false, _departments);
					_departments.Items.Add(item);
					// Reselects the saved department by name; for example, a saved "sales" matches
					// the label "Sales".
					if ((item.Label ?? "").Equals(_currentSettings?.DepartmentName, StringComparison.OrdinalIgnoreCase))
					{
						item.Selected = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, which can leave the department list cleared or partly
				// filled.
				Logger.Exception(ex);
			}
		}

		private void SubCategorySelected(object sender, OptionList.ListItemChangedEventArgs e)
		{
			if (!(e.Item.Selected && e.Item.Value is CockpitIdNamePair subCategory)) return;

            // The sub-category name is stored against the highlighted entity; any label other than
            // these three leaves the settings unchanged.
            switch (_enabledEntityNames.HighlightedItem.Label)
            {
                case "Companies":
                    _currentSettings.CompanyNoteSubCategoryName = subCategory.Name;
                    break;
                case "Contacts":
                    _currentSettings.ContactNoteSubCategoryName = subCategory.Name;
                    break;
                case "Candidates":
                    _currentSettings.CandidateNoteSubCategoryName = subCategory.Name;
                    break;
            }
		}

		private void HighlightedEntityChanged(string newEntity)
		{
			// Saved category name for the entity, or an empty string for any other entity name.
			var enabledCategory = newEntity == "Companies" ? _currentSettings?.CompanyNoteCategoryName :
				newEntity == "Contacts" ? _currentSettings?.ContactNoteCategoryName :
				newEntity == "Candidates" ? _currentSettings?.CandidateNoteCategoryName : "";
			// Null when no client exists yet, in which case both lists stay empty.
			var cats = _client?.ContactMomentCategories?[newEntity];
            // Both lists are cleared so that sub-categories from the previous entity do not linger
            // when no category matches.
            _subCategories.Items.Clear();
            _categories.Items.Clear();
            foreach (var category in cats ?? Enumerable.Empty<ContactMomentCategory>())
			{
				var item = new OptionList.ListItem(category, category.Name, (category.Name??"").Equals(enabledCategory, StringComparison.OrdinalIgnoreCase), _categories);
				_categories.Items.Add(item);
				if (item.Selected)
				{
					// Fills the sub-categories for the restored category right away, using the
					// same path as a user selection.
					CategorySelected(this, new OptionList.ListItemChangedEventArgs(item));
				}
			}
		}

		private void CategorySelected(object sender, OptionList.ListItemChangedEventArgs e)
		{
			if (!(e.Item.Selected && e.Item.Value is ContactMomentCategory category)) return;

            var enabledSubCategory = "";
			// Records the chosen category for the highlighted entity and reads its saved
			// sub-category name, which is used below to preselect a match.
			switch (_enabledEntityNames.HighlightedItem.Label)
			{
				case "Companies":
					_currentSettings.CompanyNoteCategoryName = category.Name;
					enabledSubCategory = _currentSettings.CompanyNoteSubCategoryName;
					break;
				case "Contacts":
					_currentSettings.ContactNoteCategoryName = category.Name;
					enabledSubCategory = _currentSettings.ContactNoteSubCategoryName;
					break;
				case "Candidates":
					_currentSettings.CandidateNoteCategoryName = category.Name;
					enabledSubCategory = _currentSettings.CandidateNoteSubCategoryName;
					break;
			}

			// A category whose SubCategories is null gives an empty sub-category list.
			_subCategories.Items.Clear();
            foreach (var subCategory in category.SubCategories ?? Enumerable.Empty<CockpitIdNamePair>())
            {
                _subCategories.Items.Add(new OptionList.ListItem(subCategory, subCategory.Name, (subCategory.Name ?? "").Equals(enabledSubCategory, StringComparison.OrdinalIgnoreCase), _subCategories));
            }
		}

		private async Task<bool> InitializeClientAsync()
		{
			try
			{
				// Disabling the controls blocks repeated clicks and edits while the lists are
				// rebuilt. The finally block always enables the button again, but after a failure
				// the lists stay disabled.
				_owners.Enabled = _departments.Enabled = _categories.Enabled = _subCategories.Enabled = _getOptions.Enabled = false;

				var uri = RecruitNowCockpitSettings.GetApiUri(_url.Value);
				_client = await ((RecruitNowCockpitAddin)Addin).CreateApiClientAsync(uri, _apiKey.Value).ConfigureAwait(true);

				_owners.Items.Clear();
				foreach (var user in _client.Users)
				{
					var item = new OptionList.ListItem(user, user.Name, false, _owners);
					_owners.Items.Add(item);
					if ((item.Label ?? "").Equals(_currentSettings?.OwnerName, StringComparison.OrdinalIgnoreCase))
					{
						item.Selected = true;
					}
				}

				_owners.Enabled = _departments.Enabled = _categories.Enabled = _subCategories.Enabled = true;
				return true;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				// The exception message becomes the error text shown in the form.
				_apiError.Value = ex.Message;
				_owners.Enabled = _departments.Enabled = _categories.Enabled = _subCategories.Enabled = false;
				return false;
			}
			finally
			{
				_getOptions.Enabled = true;
			}
		}
	}
}
