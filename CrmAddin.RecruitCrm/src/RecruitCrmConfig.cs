/*
 * Builds the add-in's settings controls and moves values between them and a settings object.
 * LoadConfig reads settings, or defaults when storage is null, into the controls and must run
 * before SaveConfig, which writes the controls back into that same object. The user list is
 * fetched from the API with the entered token, either in the background on load or when List users
 * is clicked, and the wanted user id is reselected after each fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.RecruitCrm.Api;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RecruitCrm
{
	public class RecruitCrmConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _apiToken;
		private OptionButton _e164TelSearch;
		private OptionButton _dialStringTelSearch;
		private Button _populateUsers;
		private OptionList _user;
		private Tip _error;
		private OptionList _enabledEntityNames;
		private Tip _unsearchableEntityTypes;

		private RecruitCrmSettings _currentSettings;

		public override BaseControl[] Controls => _controls.ToArray();

		public RecruitCrmConfig(RecruitCrmAddin addin) : base(addin)
		{
			CreateControls();
		}

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// With nothing selected the value is not a long, so 0 is stored, and LoadConfig then
			// skips fetching users.
			_currentSettings.UserId = _user.Value as long? ?? 0L;
			// Only the E.164 flag is stored; the dial format box is set as its inverse on load.
			_currentSettings.E164TelSearch = _e164TelSearch.Selected;
			_currentSettings.ApiToken = _apiToken.Value;
			_currentSettings.EnabledRecordTypeNames =
				_enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = await (storage == null
				? Task.FromResult(new RecruitCrmSettings())
				: RecruitCrmSettings.LoadAsync(storage)).ConfigureAwait(false);

			_apiToken.Value = _currentSettings.ApiToken;
			if (!string.IsNullOrEmpty(_apiToken.Value) && _currentSettings.UserId != 0L)
			{
				// The user list is fetched without awaiting, so loading returns before the list
				// arrives; it runs only when both a token and a saved user exist.
				Task.Run(async () => await RepopulateAndSelectUser(_currentSettings.UserId).ConfigureAwait(true));
			}

			_e164TelSearch.Selected = _currentSettings.E164TelSearch;
			_dialStringTelSearch.Selected = !_e164TelSearch.Selected;
			// A null stored list falls back to every supported record type.
			_enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ??
			                                     RecruitCrmAddin.SupportedRecordTypeNames;
		}

		private async Task RepopulateAndSelectUser(long wantedUserId)
		{
			try
			{
				await RepopulateUsers().ConfigureAwait(true);
				// Marks the first item whose id equals the wanted one; if none matches, no item is
				// selected.
				foreach (OptionList.ListItem item in _user.Items)
				{
					if (item.Value is long value && value == wantedUserId)
					{
						item.Selected = true;
						return;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}

		private async Task RepopulateUsers()
		{
			try
			{
				// Both controls stay disabled during the request, and the finally block re-enables
				// them even when it fails.
				_user.Enabled = _populateUsers.Enabled = false;

				var client = new RecruitCrmApiClient(
					HttpClientFactory.Default.CreateHttpClient(inner =>
						(Addin as RecruitCrmAddin).CreateLoggingHttpHandler(inner)),
					_apiToken.Value);
				var users = await client.ListAsync("users").ConfigureAwait(true);
				_user.Items.Clear();
				foreach (var user in users)
				{
					var desc = string.Format("{0} {1}", user["first_name"], user["last_name"]);
					// A missing or non-numeric id makes the cast throw, which lands in the catch
					// and shows the error tip.
					_user.Items.Add(new OptionList.ListItem((long)user["id"], desc, false,
						_user));
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_error.Value = "Failed to get user list. Check your API token and try again.";
			}
			finally
			{
				_user.Enabled = _populateUsers.Enabled = true;
			}
		}

		private void CreateControls()
		{
			_apiToken = new TextBox { Label = "API token", IsPassword = true };
			_dialStringTelSearch = new OptionButton
					{ Label = "Use dial format searching", Type = OptionButton.OptionButtonType.CheckBox };
			_e164TelSearch = new OptionButton
					{ Label = "Use E.164 format for searching", Type = OptionButton.OptionButtonType.CheckBox };
			_populateUsers = new Button { Label = "List users" };
			_user = new OptionList(Enumerable.Empty<object>()) { Label = "User" };
			_error = new Tip();

			_enabledEntityNames = new OptionList(RecruitCrmAddin.SupportedRecordTypeNames)
			{
				Label = "Entities",
				SelectedValues = _currentSettings?.EnabledRecordTypeNames ??
				                 RecruitCrmAddin.SupportedRecordTypeNames,
				ListType = OptionList.OptionListType.Grid
			};
			_unsearchableEntityTypes = new Tip { Value = "(Companies are only available in Cached mode)" };

			_populateUsers.Clicked += PopulateClicked;

			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{
				_apiToken,
				_populateUsers,
				_user,
				_error,
				_dialStringTelSearch,
				_e164TelSearch,
				_enabledEntityNames,
				_unsearchableEntityTypes,
			});
		}

		private async void PopulateClicked(object sender, EventArgs e)
		{
			// Passes the current selection so it is kept after the list is refreshed, if that user
			// is still listed.
			await RepopulateAndSelectUser(_user.Value as long? ?? 0L).ConfigureAwait(true);
		}
	}
}
