/*
 * Builds the Exchange settings page and keeps its controls in step with one ExchangeSettings
 * object. LoadConfig must run first: it creates or loads the settings object, and InitMsal hooks
 * that object's token cache into MSAL. SaveConfig copies the controls back into the settings and
 * writes them to storage. For OAuth, the user either signs in interactively with the Authorize
 * button or gets a silent token refresh after loading, and the result appears in the tip. For
 * Basic authentication, the page uses the typed username and password and can find the EWS URL by
 * autodiscovery, asking the user about each new redirect host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Threading;
using Encoding = System.Text.Encoding;
using LogLevel = Microsoft.Identity.Client.LogLevel;
using Logger = IXRIRIX.Common.Logging.Logger;

namespace CrmAddin.Exchange;

internal class ExchangeConfig : CrmConfiguration
{
	public override BaseControl[] Controls { get; }

	private readonly TextBox _userNameTextBox;
	private readonly TextBox _passwordTextBox;
	private readonly TextBox _ewsUrlTextBox;
	private readonly Button _autoDiscoverEwsUrlButton;
	private readonly Tip _errorTip;
	private readonly OptionButton _useOAuth;
	private readonly OptionButton _useBasicAuth;
	private readonly Button _authorize;
	private readonly Button _cancelAuth;
	/// <summary>
	/// Set by LoadConfig, or created by SaveConfig if missing; InitMsal dereferences it, so
	/// authorizing before either has run would fail.
	/// </summary>
	private ExchangeSettings _currentSettings;
	/// <summary>
	/// Recreated for each interactive sign-in so that the Cancel button can abort only the sign-in
	/// in progress.
	/// </summary>
	private CancellationTokenSource _authCanceller;
	/// <summary>
	/// Answers for the current autodiscovery run, keyed by the upper-cased host so that case does
	/// not cause a second prompt; the map is cleared at the start of each run.
	/// </summary>
	private Dictionary<string, bool> _autodiscoverRedirectPermissions = new Dictionary<string, bool>();

	public ExchangeConfig(ICrmAddin addin)
		: base(addin)
	{
		_authorize = new Button() { Label = "Authorize..." };
		_authorize.Clicked += AuthorizeClicked;

		_cancelAuth = new Button() { Label = "Cancel", Visible = false };
		_cancelAuth.Clicked += CancelAuthClicked;

		_useOAuth = new OptionButton
		{
			Label = "OAuth authentication (Exchange Online only)",
			Selected = true,
			SubordinateControls = new BaseControl[] { _authorize, _cancelAuth },
			Type = OptionButton.OptionButtonType.CheckBox
		};
		// Selecting OAuth overwrites the EWS URL with the fixed Exchange Online endpoint, while
		// deselecting it leaves the text as it is.
		_useOAuth.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName == nameof(_useOAuth.Selected) && _useOAuth.Selected)
			{
				_ewsUrlTextBox.Value = "https://outlook.office365.com/EWS/Exchange.asmx";
			}
		};
		// The Basic-auth fields start disabled, matching the unselected Basic option.
		_userNameTextBox = new TextBox { Label = "Username", Enabled = false };
		_passwordTextBox = new TextBox { Label = "Password", IsPassword = true, Enabled = false };
		_ewsUrlTextBox = new TextBox { Label = "EWS URL", Enabled = false };
		_autoDiscoverEwsUrlButton = new Button { Label = "Auto-discover", Enabled = false };
		_autoDiscoverEwsUrlButton.Clicked += AutoDiscoverEwsUrl;
		_errorTip = new Tip();
		_useBasicAuth = new OptionButton
		{
			Label = "Use Basic authentication",
			Selected = false,
			SubordinateControls = new BaseControl[] { _userNameTextBox, _passwordTextBox, _ewsUrlTextBox, _autoDiscoverEwsUrlButton },
			Type = OptionButton.OptionButtonType.CheckBox
		};

		Controls = new BaseControl[] { _useOAuth, _authorize, _cancelAuth, _useBasicAuth, _userNameTextBox, _passwordTextBox, _ewsUrlTextBox, _autoDiscoverEwsUrlButton, _errorTip };
	}

	/// <summary>
	/// Swaps Authorize for Cancel while the interactive sign-in runs, reports the result or error
	/// in the tip, and swaps the buttons back in every case.
	/// </summary>
	private async void AuthorizeClicked(object sender, EventArgs e)
	{
		try
		{
			// Disposes any source left from an earlier attempt before replacing it.
			_authCanceller?.Dispose();
			_authCanceller = new CancellationTokenSource();
			_cancelAuth.Enabled = _cancelAuth.Visible = true;
			_authorize.Visible = false;
			var result = await GetNewMsalTokenAsync(_authCanceller).ConfigureAwait(true);

			_errorTip.Value = $"Authorized as {result.Account.Username}.";
		}
		catch (TaskCanceledException)
		{
			_errorTip.Value = "Authorization cancelled.";
		}
		catch (Exception ex)
		{
			// Shows only the text before the first carriage return, so a multi-line error message
			// fits in the tip.
			_errorTip.Value = $"Error: {ex.Message.Split('\r').First()}";
		}
		finally
		{
			_cancelAuth.Visible = false;
			_authorize.Visible = true;
			_authCanceller.Dispose();
		}
	}

	/// <summary>
	/// A Cancel that throws, for example on a source already disposed by a finished sign-in, is
	/// swallowed so the click does nothing.
	/// </summary>
	private void CancelAuthClicked(object sender, EventArgs e)
	{
		try
		{
			_authCanceller?.Cancel();
			_cancelAuth.Enabled = false;
		}
		catch
		{
			// ignored
		}
	}

	/// <summary>
	/// Builds a fresh MSAL public client on each call, with the client id taken from branding (or a
	/// default value) and a localhost redirect. The token cache reads from and writes to the
	/// current settings' Token bytes.
	/// </summary>
	private void InitMsal()
	{
		// https://docs.microsoft.com/en-us/exchange/client-developer/exchange-web-services/how-to-authenticate-an-ews-application-by-using-oauth

		_msalApp = PublicClientApplicationBuilder
			 .Create(Branding.Current.TryGetStringOrDefault("CrmExchangeOAuthClientIdString", "YOUR_OAUTH_CLIENT_ID"))
			 .WithLogging(Log, LogLevel.Verbose, false, false)
			 .WithRedirectUri("http://localhost")
			 .Build();

		_msalApp.UserTokenCache.SetBeforeAccess(_currentSettings.DeserializeCache);
		_msalApp.UserTokenCache.SetAfterAccess(_currentSettings.SerializeCache);
	}

	private IPublicClientApplication _msalApp;

	/// <summary>
	/// Always forces a fresh interactive login in the system browser. Routing the result or
	/// exception through a TaskCompletionSource makes the awaiting code continue asynchronously,
	/// while exceptions still reach the caller.
	/// </summary>
	private async Task<AuthenticationResult> GetNewMsalTokenAsync(CancellationTokenSource canceller)
	{
		InitMsal();
		// Ensure that continuations are "run asynchronously", i.e. execute not on the UI thread
		// https://devblogs.microsoft.com/pfxteam/task-completionsource-should-be-avoided/
		var tcs = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
		try
		{
			var scopes = new[] { "https://outlook.office365.com/.default" };
			var result = await _msalApp.AcquireTokenInteractive(scopes)
				.WithPrompt(Prompt.ForceLogin)
				.WithUseEmbeddedWebView(false)
				.ExecuteAsync(canceller.Token).ConfigureAwait(true);
			tcs.SetResult(result);
		}
		catch (Exception e)
		{
			tcs.SetException(e);
		}

		return await tcs.Task.ConfigureAwait(true);
	}

	/// <summary>
	/// Tries to get a token without showing UI for the first cached account; a missing or expired
	/// login surfaces as MsalUiRequiredException.
	/// </summary>
	private async Task TryRefreshMsalTokenAsync()
	{
		try
		{
			var accounts = await _msalApp.GetAccountsAsync().ConfigureAwait(true);
			var res = await _msalApp.AcquireTokenSilent(new[] { "https://outlook.office365.com/.default" }, accounts.FirstOrDefault()).ExecuteAsync()
				.ConfigureAwait(true);
			_errorTip.Value = $"Authorized as {res.Account.Username}.";
		}
		catch (Exception x)
		{
			Logger.Exception(x);
			// A UI-required failure is expected on first use and shows a prompt, while other
			// failures show their full message.
			if (x is MsalUiRequiredException)
			{
				_errorTip.Value = "Authorization required.";
			}
			else
			{
				_errorTip.Value = $"Error: {x.Message}";
			}
		}
	}

	/// <summary>
	/// Forwards MSAL log lines to the add-in logger, with Info lowered to Debug and Verbose to
	/// Trace; any other level is dropped and the pii flag is ignored.
	/// </summary>
	private void Log(LogLevel logLevel, string message, bool pii)
	{
		switch (logLevel)
		{
			case LogLevel.Info:
				Logger.Debug(message);
				break;
			case LogLevel.Error:
				Logger.Error(message);
				break;
			case LogLevel.Warning:
				Logger.Warning(message);
				break;
			case LogLevel.Verbose:
				Logger.Trace(message);
				break;
		}
	}

	/// <summary>
	/// Locks all inputs while a timer animates the dots on the status text each second, then fills
	/// the URL field or clears it and shows the failure.
	/// </summary>
	private async void AutoDiscoverEwsUrl(object sender, EventArgs e)
	{
		_errorTip.Value = "Auto-discovering EWS URL, please wait...";

		_ewsUrlTextBox.Enabled = _autoDiscoverEwsUrlButton.Enabled = _useBasicAuth.Enabled = _useOAuth.Enabled = _passwordTextBox.Enabled = _userNameTextBox.Enabled = false;
		var discovering = true;
		using (var t = new Timer(
			       AddProgressDots,
			       discovering,
			       TimeSpan.FromSeconds(1),
			       TimeSpan.FromSeconds(1)))
		{
			// auto discover the ews endpoint url from the username
			var client = new ExchangeService(TimeZoneInfo.Utc);
			// An empty username makes the service use the default network credentials instead of
			// the typed ones.
			if (string.IsNullOrEmpty(_userNameTextBox.Value))
			{
				client.UseDefaultCredentials = true;
			}
			else
			{
				client.Credentials = new System.Net.NetworkCredential(_userNameTextBox.Value, _passwordTextBox.Value);
			}

			try
			{
				_autodiscoverRedirectPermissions.Clear();
				// Runs the blocking autodiscovery on a pool thread so the UI stays responsive; the
				// redirect callback also runs there.
				await Task.Run(() =>
					client.AutodiscoverUrl(_userNameTextBox.Value, AutodiscoverRedirectValidationCallback)).ConfigureAwait(true);
				discovering = false;
				_ewsUrlTextBox.Value = client.Url.ToString();
				_errorTip.Value = "";
			}
			catch (Exception x)
			{
				discovering = false;
				// Stops the timer with infinite due and period before the error text is set, so a
				// late tick cannot change it.
				t.Change(-1, -1); // do it before stating a new text, otherwise there may be race condition around too.
				_ewsUrlTextBox.Value = "";
				_errorTip.Value = "Failed to discover URL: " + x.Message;
			}
			finally
			{
				_ewsUrlTextBox.Enabled = _autoDiscoverEwsUrlButton.Enabled = _useBasicAuth.Enabled = _useOAuth.Enabled = _passwordTextBox.Enabled = _userNameTextBox.Enabled = true;
			}
		}
	}

	/// <summary>
	/// Allows a redirect only to an absolute HTTPS URL whose host the user has approved, asking at
	/// most once per host during a run.
	/// </summary>
	private bool AutodiscoverRedirectValidationCallback(string url)
	{
		if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
		{
			Logger.Warning($"EWS URL auto-discovery will not redirect to invalid url '{url}'");
			return false;
		}

		if (!"https".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
		{
			Logger.Warning($"EWS URL auto-discovery will not redirect to non-HTTPS url '{url}'");
			return false;
		}
		var res = DialogResult.Unknown;
		if (_autodiscoverRedirectPermissions.ContainsKey(uri.Host.ToUpperInvariant()))
		{
			var allowed = _autodiscoverRedirectPermissions[uri.Host.ToUpperInvariant()];
			if (allowed)
			{
				Logger.Info($"EWS URL auto-discovery has already received permission to redirect to host at '{url}'");
			}
			else
			{
				Logger.Warning($"EWS URL auto-discovery has already been denied permission to redirect to host at '{url}'");
			}
			return allowed;
		}

		// The callback must return synchronously, so it blocks on the dialog; a No, an Unknown or
		// any answer other than Yes counts as a denial.
		Task.Run(async () =>
		{
			res = await Platform.Current.ShowQuestionDialog("Microsoft Outlook on the web",
				string.Join(Environment.NewLine, "To auto-discover the EWS URL, the addin needs to send your username and password to:", uri.Host,
					"Do you want to allow this?"), DialogStyle.YesNo).ConfigureAwait(false);
		}).Wait();

		// Stores denials too, so a host that was refused is refused again without a second prompt.
		_autodiscoverRedirectPermissions.Add(uri.Host.ToUpperInvariant(), res == DialogResult.Yes);
		if (res != DialogResult.Yes)
		{
			Logger.Warning($"EWS URL auto-discovery has been denied permission to redirect to '{url}'");
			return false;
		}

		Logger.Info($"EWS URL auto-discovery has received permission to redirect to '{url}'");
		return true;
	}

	public override Task SaveConfig(IKeyValueStorage storage)
	{
		if (_currentSettings == null)
		{
			_currentSettings = new ExchangeSettings();
		}
		_currentSettings.UseOAuthAuthentication = _useOAuth.Selected;
		_currentSettings.Username = _userNameTextBox.Value;
		_currentSettings.Password = _passwordTextBox.Value;
		// With OAuth the saved URL is always the Exchange Online endpoint, whatever the text box
		// holds.
		_currentSettings.EwsUrl = _useOAuth.Selected ? "https://outlook.office365.com/EWS/Exchange.asmx" : _ewsUrlTextBox.Value;
		return _currentSettings.SaveTo(storage);
	}

	/// <summary>
	/// A null storage gives defaults, with OAuth selected. After the controls are filled, OAuth
	/// settings trigger a background silent refresh that replaces the "Authorization required." tip
	/// if it succeeds.
	/// </summary>
	public override async Task LoadConfig(IKeyValueStorage storage)
	{
		if (storage == null)
		{
			_currentSettings = new ExchangeSettings();
		}
		else
		{
			_currentSettings = await ExchangeSettings.LoadAsync(storage).ConfigureAwait(true);
		}

		_useOAuth.Selected = _currentSettings?.UseOAuthAuthentication ?? true;
		if (_useOAuth.Selected)
		{
			_errorTip.Value = "Authorization required.";
		}
		_useBasicAuth.Selected = !_useOAuth.Selected;
		_userNameTextBox.Value = _currentSettings?.Username ?? "";
		_passwordTextBox.Value = _currentSettings?.Password ?? "";
		// A stored URL wins, and the OAuth endpoint is only the fallback when none was saved.
		_ewsUrlTextBox.Value = _currentSettings?.EwsUrl ?? (_useOAuth.Selected ? "https://outlook.office365.com/EWS/Exchange.asmx" : "");

		if (_currentSettings?.UseOAuthAuthentication ?? false)
		{
			InitMsal();
			Task.Run(async () =>
			{
				await TryRefreshMsalTokenAsync().ConfigureAwait(true);
			});
		}
	}

	/// <summary>
	/// Cycles the trailing dots: "please wait..." becomes "please wait.", then "please wait..",
	/// then "please wait..." again. Text that does not end in a dot is left alone.
	/// </summary>
	private void AddProgressDots(object state)
	{
		if (state is bool at && at)
		{
			if (_errorTip.Value.EndsWith("..."))
			{
				// reset
				_errorTip.Value = _errorTip.Value.Substring(0, _errorTip.Value.Length - 2);
			}
			else if (_errorTip.Value.EndsWith("."))
			{
				_errorTip.Value = _errorTip.Value + ".";
			}
		}
	}
}
