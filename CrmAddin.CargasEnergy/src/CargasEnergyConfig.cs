/*
 * Builds the settings page: the constructor creates the controls once, LoadConfig fills them from
 * stored settings, and SaveConfig copies their values back into the same settings object and saves
 * it, so LoadConfig must run before SaveConfig. When an API key is present, LoadConfig fetches the
 * customer-type and division lists in the background through PopulateOptions, passing a
 * TaskCompletionSource as the sender to learn whether the fetch worked. The populate button calls
 * the same handler directly, with no completion source to signal. Fetch errors are shown in the
 * tip control instead of being thrown.
 */
namespace CrmAddin.CargasEnergy
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Api;
	using Newtonsoft.Json.Linq;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Exceptions;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Storage;

	/// <summary>
	/// CargasEnergyConfig UI.
	/// </summary>
	public class CargasEnergyConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _username;
		private TextBox _apiKey;
		private OptionList _customerTypes;
		private OptionList _divisions;
		private Button _populateOptions;
		private Tip _populateError;
		private OptionButton _lookupCustomerDetail;
		private OptionButton _lookupCustomerPhones;
		/// <summary>
		/// Created by LoadConfig and shared by the populate handler and SaveConfig.
		/// </summary>
		private CargasEnergySettings _currentSettings;

		/// <inheritdoc/>
		public override BaseControl[] Controls => _controls.ToArray();

		/// <summary>
		/// Initializes a new instance of the <see cref="CargasEnergyConfig"/> class.
		/// </summary>
		/// <param name="addin">The addin.</param>
		public CargasEnergyConfig(CargasEnergyAddin addin)
			: base(addin)
		{
			CreateControls();
		}

		/// <inheritdoc/>
		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.ApiKey = _apiKey.Value;
			_currentSettings.Username = _username.Value;
			_currentSettings.DefaultCustomerType = (string)_customerTypes.Value;
			_currentSettings.DefaultDivison = (string)_divisions.Value;
			_currentSettings.LookupCustomerDetail = _lookupCustomerDetail.Selected;
			_currentSettings.LookupCustomerPhones = _lookupCustomerPhones.Selected;
			return _currentSettings.SaveTo(storage);
		}

		/// <inheritdoc/>
		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = storage == null ? new CargasEnergySettings() : await CargasEnergySettings.LoadAsync(storage).ConfigureAwait(false);

			_apiKey.Value = _currentSettings.ApiKey;

			_username.Value = _currentSettings.Username;
			_lookupCustomerDetail.Selected = _currentSettings.LookupCustomerDetail;
			_lookupCustomerPhones.Selected = _currentSettings.LookupCustomerPhones;

			// With no key, there is nothing to fetch, so the tip just shows that the addin is not
			// configured.
			if (!string.IsNullOrEmpty(_apiKey.Value))
			{
				// The lists stay disabled while they are being replaced; after a successful fetch
				// the saved defaults are applied again, since the old items were cleared.
				_ = Task.Run(async () =>
				  {
					  TaskCompletionSource<bool> rc = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
					  _customerTypes.Enabled = false;
					  _divisions.Enabled = false;
					  PopulateOptions(rc, EventArgs.Empty);
					  var ret = await rc.Task.ConfigureAwait(true);

					  _customerTypes.Enabled = true;
					  _divisions.Enabled = true;
					  if (ret)
					  {
						  _customerTypes.Value = _currentSettings.DefaultCustomerType ?? "";
						  _divisions.Value = _currentSettings.DefaultDivison ?? "";
					  }
				  });
			}
			else
			{
				_populateError.Value = "Not configured";
			}
		}

		/// <summary>
		/// Async void because it also serves as the button's Clicked handler; then the sender is
		/// the button, rc is null, and no result is signalled.
		/// </summary>
		private async void PopulateOptions(object sender, EventArgs e)
		{
			TaskCompletionSource<bool> rc = sender as TaskCompletionSource<bool>;

			try
			{
				_populateError.Value = "";
				// The key currently typed in is copied into the settings so the test client uses
				// it even before saving.
				_currentSettings.ApiKey = _apiKey.Value;
				var client = (Addin as CargasEnergyAddin).CreateClient(_currentSettings);

				// Both lists load at the same time, and ConfigureAwait(true) resumes on the
				// captured context before the controls are touched.
				await Task.WhenAll(
					PopulateCustomerTypes(client),
					PopulateDivisions(client)
				).ConfigureAwait(true);
				rc?.SetResult(true);
			}
			catch (HttpResponseException ex)
			{
				// The error body is read as JSON and its message field is shown; if parsing fails,
				// the exception is logged and a generic text with its message is shown.
				try
				{
					var parsedResponseMessage = JObject.Parse(ex.Content);
					string messageToShow = (string)parsedResponseMessage["message"];

					_populateError.Value = messageToShow;
				}
				catch
				{
					Logger.Exception(ex);
					_populateError.Value = "An error occurred while populating the options. " + ex.Message;
				}
				rc?.SetResult(false);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_populateError.Value = "An error occurred while populating the options. " + ex.Message;
				rc?.SetResult(false);
			}
		}

		private async Task PopulateCustomerTypes(CargasEnergyRestClient client)
		{
			var customerTypes = await client.ListAsync("GetCustomerTypeList", new JObject()).ConfigureAwait(true);

			_customerTypes.Items.Clear();
			foreach (JToken customerType in customerTypes)
			{
				// The customer type string is used for both value and text, and the item starts
				// selected when it matches the saved default.
				_customerTypes.Items.Add(new OptionList.ListItem((string)customerType["CustomerType"], (string)customerType["CustomerType"], (string)customerType["CustomerType"] == _currentSettings.DefaultCustomerType, _customerTypes));
			}
		}

		private async Task PopulateDivisions(CargasEnergyRestClient client)
		{
			var divisions = await client.ListAsync("GetDivisionList", new JObject()).ConfigureAwait(true);

			_divisions.Items.Clear();
			foreach (JToken div in divisions)
			{
				// Built the same way as the customer types, keyed by the division name.
				_divisions.Items.Add(new OptionList.ListItem((string)div["Division"], (string)div["Division"], (string)div["Division"] == _currentSettings.DefaultDivison, _divisions));
			}
		}

		private void CreateControls()
		{
			_username = new TextBox
			{
				Label = "Username",
			};

			_apiKey = new TextBox
			{
				Label = "API key",
				IsPassword = true
			};

			_populateOptions = new Button
			{
				Label = "Populate options"
			};
			_populateOptions.Clicked += PopulateOptions;

			_populateError = new Tip
			{
				Value = ""
			};

			_customerTypes = new OptionList(Enumerable.Empty<string>())
			{
				Label = "Type for new customers",
				ListType = OptionList.OptionListType.SelectionBox
			};
			_divisions = new OptionList(Enumerable.Empty<string>())
			{
				Label = "Division for new customers",
				ListType = OptionList.OptionListType.SelectionBox
			};

			_lookupCustomerDetail = new OptionButton
			{
				Label = "Look up customer detail",
				Type = OptionButton.OptionButtonType.CheckBox
			};

			_lookupCustomerPhones = new OptionButton
			{
				Label = "Look up customer phones",
				Type = OptionButton.OptionButtonType.CheckBox
			};

			// Controls returns a copy of this list, in this order.
			_controls.Clear();
			_controls.AddRange(new BaseControl[] {
				_username,
				_apiKey,
				_populateOptions,
				_customerTypes,
				_divisions,
				_populateError,
				_lookupCustomerDetail,
				_lookupCustomerPhones
			});
		}
	}
}
