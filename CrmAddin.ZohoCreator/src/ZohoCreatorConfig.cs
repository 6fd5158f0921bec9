/*
 * Drives the settings panel for the Zoho Creator add-in: it builds the controls, runs an OAuth
 * authorization on request, and then fills the application, form and report lists from the API.
 * Authorize_Clicked gets an authorization code, trades it for tokens and derives the API base URL,
 * then calls ListAppsAsync. ListAppsAsync creates the shared API client and hands the chosen
 * application to ApplicationSelected, which loads that application's reports and forms. LoadConfig
 * copies stored settings into the controls and, when tokens were saved, lists applications in the
 * background. SaveConfig copies control values and tokens back into _currentSettings and stores
 * them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ZohoCreator.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoCreator
{
	/// <summary>
	/// Zoho Creator config
	/// </summary>
	public class ZohoCreatorConfig : CrmConfiguration
	{
		/// <summary>
		/// Filled once by CreateControls; Controls returns a copy in this order.
		/// </summary>
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _clientId;
		private TextBox _clientSecret;
		private Button _authorize;
		private Button _cancelAuth;
		private Tip _authState;
		private OptionList _application;
		private OptionList _form;
		private OptionList _report;
		private OptionButton _popDetailView;
		private TextBox _accountOwnerName;

		/// <summary>
		/// Replaced by LoadConfig, updated during authorization (ClientId, ClientSecret, BaseUrl)
		/// and written out by SaveConfig.
		/// </summary>
		private ZohoCreatorSettings _currentSettings;
		/// <summary>
		/// Cancelled by the Cancel button; each authorization run gets a new source.
		/// </summary>
		private CancellationTokenSource? _authCanceller;
		private OAuthClient? _oauth;
		/// <summary>
		/// Null until ListAppsAsync succeeds; ApplicationSelected and AccountOwnerNameChanged use
		/// it afterwards.
		/// </summary>
		private ZohoCreatorApiClient? _client;

		/// <summary> </summary>
		public ZohoCreatorConfig(ZohoCreatorAddin addin) : base(addin)
		{
			CreateControls();
		}

		private async void Authorize_Clicked(object? sender, EventArgs e)
		{
			try
			{
				_authorize.Visible = false;

				// Drops the source left by an earlier run before a new one replaces it.
				_authCanceller?.Dispose();
				_authCanceller = new CancellationTokenSource();
				_cancelAuth.Visible = true;

				InitOAuthClient();

				var authResponse = await RequestAuthorizationAsync(_oauth!, _authCanceller.Token).ConfigureAwait(true);
				// The "code" parameter from the redirect is traded for tokens at the endpoint
				// chosen in RequestAuthorizationAsync.
				await RequestAccessTokenAsync(_oauth!, authResponse["code"]!).ConfigureAwait(true);

				// The token exchange takes no cancellation token, so a cancel pressed during it is
				// caught here before any settings change.
				_authCanceller.Token.ThrowIfCancellationRequested();

				// When api_domain is missing or not an absolute URI, apiDomain stays null and a
				// null host is passed on together with the "location" parameter.
				Uri.TryCreate((string?)_oauth!.Tokens!.Json!["api_domain"], UriKind.Absolute, out var apiDomain);
				_currentSettings.BaseUrl = ZohoCreatorSettings.GetDCSpecificApiUrl(apiDomain?.Host, authResponse["location"]);

				_authState.Value = "Authorized";

				await ListAppsAsync(_oauth).ConfigureAwait(true);
			}
			catch (OperationCanceledException)
			{
				_authState.Value = "Authorization cancelled";
			}
			catch (Exception ex)
			{
				_authState.Value = $"Error: {ex.Message}";
			}
			finally
			{
				// Runs on success, cancel and error, so the Authorize button always comes back.
				_cancelAuth.Visible = false;
				_authorize.Visible = true;
				_authCanceller!.Dispose();
			}
		}

		internal static async Task<System.Collections.Specialized.NameValueCollection> RequestAuthorizationAsync(OAuthClient authClient, CancellationToken cancellationToken)
		{
			// Cleared so a token endpoint from an earlier attempt is not kept; it is set again
			// below only when the response names an accounts server.
			authClient.TokenEndpoint = null;
			var codeResult = await authClient.AuthorizeAsync(cancellationToken).ConfigureAwait(true);

			// The code in the result is what we need to go get an access token, but we need to be sure to use the correct authorization endpoint.
			authClient.RedirectEndpoint = new Uri(codeResult.Uri.GetLeftPart(UriPartial.Path));
			// These query parameters carry the code, location and accounts-server values read by
			// the callers.
			var resultParams = System.Web.HttpUtility.ParseQueryString(codeResult.Uri.Query);

			// If the authorization response contains a separate accounts-server, we reset the token endpoint
			// to the accounts server so that we GET the proper token.
			if (Uri.TryCreate(resultParams["accounts-server"], UriKind.Absolute, out var accountsServer))
				authClient.TokenEndpoint = new Uri(accountsServer.GetLeftPart(UriPartial.Authority) + "/oauth/v2/token");
			return resultParams;
		}

		internal static async Task RequestAccessTokenAsync(OAuthClient authClient, string authCode)
		{
			// redirect_uri is the path-only URI set from the authorization response above, so both
			// requests send the same redirect value.
			var tokenRequest = new Dictionary<string, string>
			{
				["client_id"] = authClient.ClientId,
				["client_secret"] = authClient.ClientSecret,
				["grant_type"] = "authorization_code",
				["code"] = authCode,
				["redirect_uri"] = authClient.RedirectEndpoint.ToString(),
			};

			authClient.Tokens = await OAuthProvider.Default.RequestAccessToken(tokenRequest, authClient.TokenEndpoint.ToString()).ConfigureAwait(false);
		}

		/// <summary>
		/// Cancel on a source already disposed by Authorize_Clicked's finally block throws
		/// ObjectDisposedException, which the empty catch absorbs.
		/// </summary>
		private void CancelAuth_Clicked(object? sender, EventArgs e)
		{
			try
			{
				_authCanceller?.Cancel();
			}
			catch { }
		}

		private void InitOAuthClient()
		{
			// With no client id entered, the branding id and secret are used and shown in the text
			// boxes.
			if (String.IsNullOrEmpty(_clientId.Value))
			{
				_clientId.Value = ZohoCreatorOAuth.BrandingClientId!;
				_clientSecret.Value = ZohoCreatorOAuth.BrandingClientSecret!;
			}

			// Check if we need to create a new oauth client from a prior one.
			if (_oauth?.ClientId != _clientId.Value)
			{
				_oauth?.Dispose();

				_currentSettings.ClientId = _clientId.Value!;
				_currentSettings.ClientSecret = _clientSecret.Value!;

				// The client is built from _currentSettings, which by now holds the current id,
				// secret and any loaded tokens.
				_oauth = ZohoCreatorAddin.CreateOAuthClient(_currentSettings, ((ZohoCreatorAddin)Addin).WebServer!);
			}
		}

		private async Task ListAppsAsync(OAuthClient oauth)
		{
			try
			{
				_authState.Value = "";

				// Replaces the shared client, so later form and report requests use this client's
				// token and base URL.
				_client = ((ZohoCreatorAddin)Addin).CreateApiClient(oauth, _currentSettings.BaseUrl);
				_client.AccountOwnerName = _currentSettings.AccountOwnerName;
				var apps = await _client.GetApplicationsAsync().ConfigureAwait(true);

				// Read before the list is cleared so the same application can be reselected among
				// the refreshed items.
				var selectedApp = (ZCApplication?)_application.Value;

				_application.Items.Clear();
				foreach (var app in apps)
				{
					// A prior selection is matched by equality; without one, the saved AppLinkName
					// picks the item.
					var item = new OptionList.ListItem(app, app.ApplicationName!, selectedApp is not null ? app == selectedApp : app.LinkName == _currentSettings.AppLinkName, _application);
					_application.Items.Add(item);
				}

				// With no match, the first application becomes the value; otherwise
				// ApplicationSelected is called directly to load forms and reports for the kept
				// selection.
				if (_application.SelectedIndices.Length == 0)
					_application.Value = _application.Items[0].Value;
				else
					ApplicationSelected(this, new OptionList.ListItemChangedEventArgs(_application.Items[_application.SelectedIndices[0]]));
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				_authState.Value = $"Error: {ex.Message}";
			}
		}

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage? storage)
		{
			_currentSettings.ClientId = _clientId.Value!;
			_currentSettings.ClientSecret = _clientSecret.Value!;

			// Null when no OAuth client or tokens exist, which leaves no stored tokens.
			_currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
			// Only link names are saved; ListAppsAsync and ApplicationSelected match items by
			// these names on the next load.
			_currentSettings.AppLinkName = (_application.Value as ZCApplication)?.LinkName;
			_currentSettings.FormLinkName = (_form.Value as ZCComponent)?.LinkName;
			_currentSettings.ReportLinkName = (_report.Value as ZCComponent)?.LinkName;

			_currentSettings.AccountOwnerName = _accountOwnerName.Value!;
			_currentSettings.PopToRecordSummary = _popDetailView.Selected;

			return _currentSettings.SaveTo(storage!);
		}

		public override async Task LoadConfig(IKeyValueStorage? storage)
		{
			if (storage is null)
			{
				_currentSettings = new ZohoCreatorSettings();
			}
			else
			{
				// A null storage yields default settings instead of a load.
				_currentSettings = await ZohoCreatorSettings.LoadAsync(storage).ConfigureAwait(false);
			}

			_accountOwnerName.Value = _currentSettings.AccountOwnerName;
			_popDetailView.Selected = _currentSettings.PopToRecordSummary;

			_clientId.Value = _currentSettings.ClientId;
			_clientSecret.Value = _currentSettings.ClientSecret;

			// Saved tokens mean an earlier authorization; the client is rebuilt and applications
			// are listed without waiting, so LoadConfig returns first.
			if (!String.IsNullOrEmpty(_currentSettings.OAuthTokens))
			{
				InitOAuthClient();
				_ = Task.Run(async () => await ListAppsAsync(_oauth!).ConfigureAwait(true));
			}
			else
			{
				_authState.Value = "Not authorized";
			}
		}

		private void CreateControls()
		{
			var addin = (ZohoCreatorAddin)Addin;

			_clientId = new TextBox { Label = "Client id" };
			_clientSecret = new TextBox { Label = "Client secret", IsPassword = true };

			_authorize = new Button { Label = "Authorize..." };
			_authorize.Clicked += Authorize_Clicked;

			_cancelAuth = new Button { Label = "Cancel", Visible = false };
			_cancelAuth.Clicked += CancelAuth_Clicked;

			_authState = new Tip { Value = "Not authorized" };

			_accountOwnerName = new TextBox { Label = "Account owner name" };
			// Keeps an existing API client's owner name in step with the text box.
			_accountOwnerName.PropertyChanged += AccountOwnerNameChanged;
			_popDetailView = new OptionButton { Label = "Pop to detail view" };
			_application = new OptionList(Enumerable.Empty<ZCApplication>()) { Label = "Application" };
			// Picking an application reloads the form and report lists.
			_application.ItemSelectedChanged += ApplicationSelected;
			_form = new OptionList(Enumerable.Empty<ZCComponent>()) { Label = "Form" };
			_report = new OptionList(Enumerable.Empty<ZCComponent>()) { Label = "Report" };

			_controls.Clear();
			_controls.AddRange(new BaseControl[]
			{ _clientId, _clientSecret, _authorize, _cancelAuth, _authState, _accountOwnerName, _popDetailView, _application, _form, _report });
		}


		private void AccountOwnerNameChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Only changes to the Value property are passed on, and only once a client exists.
			if (e.PropertyName == "Value" && _client is not null)
				_client.AccountOwnerName = _accountOwnerName.Value;
		}

		private async void ApplicationSelected(object? sender, OptionList.ListItemChangedEventArgs e)
		{
			try
			{
				// Deselection events are ignored; only the newly selected item triggers a reload.
				if (e.Item.Selected)
				{
					// Current form and report choices are kept so they can be reselected after the
					// lists are refilled.
					var selectedForm = _form.Value as ZCComponent;
					_form.Items.Clear();
					var selectedReport = _report.Value as ZCComponent;
					_report.Items.Clear();

					var app = (e.Item.Value as ZCApplication)!;

					// If the user didn't provide one, populate it from the selected app.
					if (String.IsNullOrEmpty(_accountOwnerName.Value))
					{
						// The app creator's name fills an empty owner field and then serves as the
						// owner for the requests below.
						_accountOwnerName.Value = app.CreatedBy;
					}

					// Both requests start here and run at the same time before either is awaited.
					var reports = _client!.GetReportsAsync(_accountOwnerName.Value!, app.LinkName!).ConfigureAwait(true);
					var forms = _client!.GetFormsAsync(_accountOwnerName.Value!, app.LinkName!).ConfigureAwait(true);
					foreach (var report in await reports)
					{
						// A report is preselected by the previous choice if there was one,
						// otherwise by the saved ReportLinkName.
						_report.Items.Add(new OptionList.ListItem(report, report.DisplayName!, selectedReport == null ? report.LinkName == _currentSettings.ReportLinkName : report.LinkName == selectedReport.LinkName, _report));
					}
					var formFields = new ConcurrentDictionary<string, ZCField[]>();
					// Field lists for all forms are fetched at once, keyed by form link name; one
					// failure sends control to the catch below.
					await Task.WhenAll((await forms).Select(async form =>
					{
						_client.AccountOwnerName = _accountOwnerName.Value!;
						_client.AppLinkName = app.LinkName;
						formFields[form.LinkName!] = await _client.GetFieldsAsync(form.LinkName!).ConfigureAwait(true);
					})).ConfigureAwait(true);

					foreach (var form in await forms)
					{
						// A form is offered only if its fields include both a type 29 field and a
						// type 27 field.
						if (formFields[form.LinkName!].Any(f => f.Type == 29) &&
							formFields[form.LinkName!].Any(f => f.Type == 27))
						{
							_form.Items.Add(new OptionList.ListItem(form, form.DisplayName!, selectedForm == null ? form.LinkName == _currentSettings.FormLinkName : selectedForm.LinkName == form.LinkName, _form));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				// Errors while loading reports or forms are logged and shown in the status tip.
				_authState.Value = $"Failed to list reports: {ex.Message.AddSuffix(".", StringComparison.OrdinalIgnoreCase)}";
			}
		}
	}
}
