/*
 * Handles the actions a common-actions fragment raises. Each action goes through FragmentOnAction,
 * which asks the event args' InvokeStarting, runs DoAction on a thread-pool task and reports any
 * exception back through InvokeCompleted. DoAction picks a handler by action kind and casts the
 * args to the matching subclass. Call actions go to the merged call hub manager or the platform
 * telephony capability. Session actions post a quit message and run Die, which flushes preferences
 * and logs out, then end or soft-restart the app in a finally block, so the restart runs even if
 * logout throws.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.Utils;

namespace IXRIRIX.Presentation.FragmentPresenters
{
	public class CommonActionsFragmentPresenter : FragmentPresenter<ICommonActionsFragment>
	{
		private readonly UcSession _session;
		private readonly IViewService _viewService;
		private readonly IEventBusService _eventBusService;
		private readonly IProfileSettingsManager _profileSettingsManager;
		private readonly IMergedCallHubManager _mergedCallHubManager;
		private readonly IApplication _app;
		/// <summary>
		/// Created once per presenter, used by OnReleaseLicense and disposed in OnDetachFragment.
		/// </summary>
		private readonly HttpClient _httpClient;
		private readonly ITelephonyCapability _telephonyCapability;

		public CommonActionsFragmentPresenter(UcSession session, IViewService viewService, IEventBusService eventBusService, IProfileSettingsManager profileSettingsManager, IMergedCallHubManager mergedCallHubManager, IApplication app, IViewPresenter parent) : base(parent)
		{
			_session = session;
			_viewService = viewService;
			_eventBusService = eventBusService;
			_profileSettingsManager = profileSettingsManager;
			_mergedCallHubManager = mergedCallHubManager;
			// An explicit cast lets a null capability through as null, which the Never dialing
			// path checks for, but throws if the returned object does not implement
			// ITelephonyCapability.
			_telephonyCapability = (ITelephonyCapability)Platform.Current.GetCapability(PlatformCapabilityKind.Telephony);
			_app = app;
			_httpClient = HttpClientFactory.Default.CreateHttpClient();
		}

		protected override void OnDetachFragment()
		{
			base.OnDetachFragment();
			Fragment.Action -= FragmentOnAction;
			_httpClient?.Dispose();
		}

		protected override void OnAttachFragment()
		{
			base.OnAttachFragment();
			Fragment.Action += FragmentOnAction;
		}

		/// <summary>
		/// The explicit casts throw InvalidCastException when the args type does not match the
		/// action, and an unknown action throws NotSupportedException carrying the action name;
		/// FragmentOnAction reports both to the fragment.
		/// </summary>
		private async Task DoAction(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			switch (e.Action)
			{
				case CommonAction.Help:
					await OnHelp(e);
					break;

				case CommonAction.ConferenceStart:
					await OnConferenceStart((Presentation.EventArgs.ConferenceStartFragmentActionEventArgs)e);
					break;

				case CommonAction.TransferCall:
					await OnTransfer((Presentation.EventArgs.TransferCallFragmentActionEventArgs)e);
					break;

				case CommonAction.Website:
					await OnWebsite((Presentation.EventArgs.WebsiteFragmentActionEventArgs)e);
					break;

				case CommonAction.Email:
					await OnEmail((Presentation.EventArgs.EmailFragmentActionEventArgs)e);
					break;

				case CommonAction.Quit:
					await OnQuit(e);
					break;

				case CommonAction.Navigate:
					await OnNavigate((Presentation.EventArgs.NavigateFragmentActionEventArgs)e);
					break;

				case CommonAction.Relogin:
					await OnRelogin(e);
					break;

				case CommonAction.Logout:
					await OnLogout(e);
					break;

				case CommonAction.MakeCall:
					await OnMakeCall((Presentation.EventArgs.MakeCallFragmentActionEventArgs)e);
					break;

				case CommonAction.PickupCall:
					await OnPickupCall((Presentation.EventArgs.PickupCallFragmentActionEventArgs)e);
					break;

				case CommonAction.Restore:
					await OnRestore(e);
					break;

				case CommonAction.ResetProductCode:
					await OnResetProductCode((Presentation.EventArgs.ResetProductCodeFragmentActionEventArgs)e);
					break;

				case CommonAction.ChangePassword:
					await OnChangePassword((Presentation.EventArgs.ChangePasswordFragmentActionEventArgs)e);
					break;

				case CommonAction.ReleaseLicense:
					await OnReleaseLicense(e);
					break;

				default:
					throw new NotSupportedException($"{e.Action}");
			}
		}

		private Task OnHelp(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			// Throwing here is how the fragment learns the portal could not be opened: the
			// exception reaches InvokeCompleted.
			if (!Utils.MiscUtils.TryOpenVelnoRelCallSettings(_session.UserProfile.VelnoRelPortalFqdn))
				throw new NotSupportedException();

			return Task.CompletedTask;
		}

		private Task OnConferenceStart(Presentation.EventArgs.ConferenceStartFragmentActionEventArgs e)
		{
			var connectedCall = _mergedCallHubManager.MergedCallHub.ConnectedCall;
			// With no connected call the action completes quietly with no error.
			if (connectedCall is null)
				return Task.CompletedTask;

			return _mergedCallHubManager.ConferenceStart(connectedCall, e.Tel);
		}

		private Task OnTransfer(Presentation.EventArgs.TransferCallFragmentActionEventArgs e)
		{
			var connectedCall = _mergedCallHubManager.MergedCallHub.ConnectedCall;
			if (connectedCall is null)
				return Task.CompletedTask;

			// IsConsult picks a consult transfer over a blind one.
			return e.IsConsult
				? _mergedCallHubManager.TransferConsult(connectedCall, e.Tel)
				: _mergedCallHubManager.TransferBlind(connectedCall, e.Tel);
		}

		private async Task OnChangePassword(Presentation.EventArgs.ChangePasswordFragmentActionEventArgs e)
		{
			// If the password change throws, the quit and restart steps below are skipped and the
			// exception goes to the fragment.
			await Task.Run(() => _session.ChangePassword(e.OldPassword, e.NewPassword));

			try
			{
				_eventBusService.Post(new QuitEventBusMessage { Logout = true });
				await Die();
			}
			finally
			{
				// In finally, so the soft restart is scheduled on the UI context even when logout
				// fails.
				UiContext.Execute(() => _app.SoftRestart());
			}
		}

		private Task OnWebsite(Presentation.EventArgs.WebsiteFragmentActionEventArgs e)
		{
			Platform.Current.OpenUrlInBrowser(e.Url);
			return Task.CompletedTask;
		}

		private Task OnEmail(Presentation.EventArgs.EmailFragmentActionEventArgs e)
		{
			Platform.Current.MailTo(e.To, e.Subject, e.Body);
			return Task.CompletedTask;
		}

		/// <summary>
		/// The catch takes every exception, so none escapes this async void handler. When
		/// InvokeStarting returns false, the finally block still runs and InvokeCompleted receives
		/// a null exception.
		/// </summary>
		private async void FragmentOnAction(object sender, Presentation.EventArgs.FragmentActionEventArgs e)
		{
			Exception exception = null;

			try
			{
				if (!await e.InvokeStarting().ConfigureAwait(false))
					return;

				// Task.Run unwraps the task DoAction returns, so this await waits for the whole
				// action and rethrows its exceptions.
				await Task.Run(() => DoAction(e));
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				exception = ex;
			}
			finally
			{
				// After ConfigureAwait(false) the code may be off the UI thread, so completion is
				// routed through OnFragment.
				OnFragment(f => e.InvokeCompleted(exception));
			}
		}

		private Task OnNavigate(Presentation.EventArgs.NavigateFragmentActionEventArgs e)
		{
			return UiContext.ExecuteUiNonblockingAsync(() =>
			{
				// A non-empty ViewRole takes precedence; otherwise navigation is by ViewType.
				var options = StringExtensions.IsNullOrEmpty(e.ViewRole) ?
					new NavigateOptions(e.ViewType, Fragment) :
					new NavigateOptions(e.ViewRole, Fragment);

				options.State = e.State;
				options.CustomTitle = e.CustomTitle;

				_viewService.NavigateTo(options);

				return Task.FromResult(true);
			});
		}

		private async Task OnQuit(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			try
			{
				// Unlike the logout paths, this message has no Logout flag and the app is ended
				// rather than soft-restarted.
				_eventBusService.Post(new QuitEventBusMessage());
				await Die();
			}
			finally
			{
				_app.End();
			}
		}

		private Task OnRestore(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			// In partner mode restore does nothing.
			if (UcEnvironment.IsPartnerMode)
				return Task.CompletedTask;

			return Task.Run(() =>
			{
				OnFragment(f => _viewService.Restore(f));
			});
		}

		private void ClearLoginPrefs(string newProductCode = null)
		{
			var preferences = Preferences.Default;

			// The product code is stored only when one is given, so a plain logout leaves
			// ChangingProductCode as it was.
			if (!newProductCode.IsNullOrEmpty())
				UcEnvironment.ChangingProductCode = newProductCode;

			preferences.SetString("Login.Username", null);
			preferences.SetString("Login.Password", null);
			// false.ToString() stores "False".
			preferences.SetString("Login.Auto", false.ToString());
			preferences.ClearTokens();
		}

		private async Task OnResetProductCode(Presentation.EventArgs.ResetProductCodeFragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			if (!await e.InvokeStarting())
				return;

			// The new product code reaches ClearLoginPrefs through DoLogout.
			await DoLogout(e.ProductCode);
		}

		private async Task DoLogout(string resetProductCode = null)
		{
			try
			{
				_eventBusService.Post(new QuitEventBusMessage { Logout = true });
				await Die();
			}
			finally
			{
				// Runs in finally, so stored credentials and tokens are cleared even if logout
				// throws.
				ClearLoginPrefs(resetProductCode);

				UiContext.Execute(() => { _app.SoftRestart(); });
			}
		}

		private async Task OnReleaseLicense(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			if (!await e.InvokeStarting())
				return;

			try
			{
				var url = Branding.Other.LicenseReleaseUrl.Value;

				if (url.IsNullOrEmpty())
					throw new InvalidOperationException("Url is missing");

				// The licensing username is used when set; otherwise it falls back to the login
				// username.
				var username = _session.Credentials.LicensingUsername ?? _session.Credentials.Username;
				var partnerId = _session.PartnerId;

				// For username "ab" and partner "p1" this gives "AB:release:P1", the value that is
				// HMAC-signed.
				var sign = username.ToUpper() + ":release:" + partnerId.ToUpper();
				var hash = HashUtils.HmacSha256("release-license.key", sign);

				// The template's %username%, %partnerid% and %hash% tokens are filled with the raw
				// values.
				url = url
					.ReplaceIgnoreCase("%username%", username)
					.ReplaceIgnoreCase("%partnerid%", partnerId)
					.ReplaceIgnoreCase("%hash%", hash);

				// Applied to the whole URL after substitution, so "a+b@c" becomes "a%2bb%40c".
				url = url.Replace("+", "%2b").Replace("@", "%40");

				var res = await _httpClient.DeleteAsync(url);

				if (!res.IsSuccessStatusCode)
				{
					var error =
						"An unexpected error occurred, please try again. If the problem persists then please contact the license department.";

					// 401, 404 and 422 get specific messages; any other failing status keeps the
					// generic one.
					if (res.StatusCode == HttpStatusCode.Unauthorized)
						error = "You are not authorized to release this license.";
					else if (res.StatusCode == HttpStatusCode.NotFound)
						error = $"Could not find a serial license for {username}, please contact the license department.";
					else if (res.StatusCode == (HttpStatusCode)422)
						error = "Serial cannot be automatically released, please contact the license department.";

					throw new UserFriendlyException(error);
				}

				// Logout happens only after the server accepted the release.
				await DoLogout();
			}
			catch (Exception ex)
			{
				// The failure is rethrown, so FragmentOnAction reports it to the fragment through
				// InvokeCompleted.
				Logger.Trace($"{nameof(ex)}: {ex.Message}");
				throw;
			}
		}

		private async Task OnRelogin(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			if (!await e.InvokeStarting())
				return;

			try
			{
				// resetAll is false here, unlike quit and logout.
				await Die(false);
			}
			finally
			{
				UiContext.Execute(() =>
				{
					// The flag is set before the soft restart.
					UcEnvironment.Relogin = true;
					_app.SoftRestart();
				});
			}
		}

		private async Task OnLogout(Presentation.EventArgs.FragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			if (!await e.InvokeStarting())
				return;

			await DoLogout();
		}

		private async Task MakeCall(Presentation.EventArgs.MakeCallFragmentActionEventArgs e, RemoteMode remoteMode)
		{
			Logger.Trace($"{nameof(e)}: {e}, {nameof(remoteMode)}: {remoteMode}");

			var tel = (PreparedNumber)e.Tel;

			// A null number stops the call with a message the user can read.
			if (tel is null)
				throw new UserFriendlyException("Please enter a valid number");

			var noPrefix = e.NoPrefix;

			switch (remoteMode)
			{
				case RemoteMode.Automatic:
				{
					var r = await _profileSettingsManager.FetchSetting(typeof(RemoteOfficeProfileSetting));
					var setting = (RemoteOfficeProfileSetting)r.Setting;

					// Automatic is resolved from the server profile setting and then re-dispatched,
					// so this recursion always ends in Always or Never.
					var rm = setting.Enabled ? RemoteMode.Always : RemoteMode.Never;

					await MakeCall(e, rm);
				}
				break;

				case RemoteMode.Always:
				{
					// Only this path calls InvokeStarting itself; the Never path dials without it.
					if (!await e.InvokeStarting())
						return;

					// No caller number is passed, so the Always path always sends a null own
					// number.
					string myNumber = null;
					// The Always path hands the call to the merged call hub manager, while the
					// Never path dials through the platform telephony capability.
					await _mergedCallHubManager.MakeCall(tel, myNumber);
				}
				break;

				case RemoteMode.Never:
				{
					// Never dials locally, so it needs the platform telephony capability.
					if (_telephonyCapability is null)
						throw new UserFriendlyException("Telephony capability is missing!");

					var strTel = tel.DialString;

					// Unless NoPrefix is set, a stored access number is put in front with a comma:
					// "900" and "123" give "900,123".
					if (!noPrefix)
					{
						var dialThough = Preferences.Default.GetStringOrDefault("Dialing.DialThroughAccessNumber", "");

						if (!dialThough.IsNullOrEmpty())
							strTel = dialThough + "," + strTel;
					}

					await _telephonyCapability.MakeCall(strTel);
				}
				break;
			}
		}

		private Task OnMakeCall(Presentation.EventArgs.MakeCallFragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			// Always is passed as the fallback for a missing or unreadable preference.
			var remoteMode = Preferences.Default.GetStringOrDefault("Dialing.RemoteMode").ToSafeEnum(RemoteMode.Always);
			return MakeCall(e, remoteMode);
		}

		private async Task OnPickupCall(Presentation.EventArgs.PickupCallFragmentActionEventArgs e)
		{
			Logger.Trace($"{nameof(e)}: {e}");

			if (!await e.InvokeStarting())
				return;

			// The number is checked after InvokeStarting, so an empty number fails only once the
			// action has started.
			if (e.Tel.IsNullOrEmpty())
				throw new UserFriendlyException("Please enter a valid number");

			await _mergedCallHubManager.PickupCall(e.Tel);
		}

		private async Task Die(bool resetAll = true)
		{
			Logger.Trace();

			// Flushing first writes pending preference changes before the session is torn down.
			Preferences.Default.Flush();

			// Logout runs only for a logged-in session, so calling Die again does not log out
			// twice.
			if (_session.IsLoggedIn)
				await _session.Logout(resetAll);
		}
	}
}
