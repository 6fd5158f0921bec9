/*
 * Runs the login screen. The constructor keeps the session, caches the country list and applies
 * branding, which the Brandable properties stand for. Attaching copies stored preferences into the
 * fragment and subscribes to its login request. A login reads the fragment, asks the event whether
 * to proceed, and builds credentials filtered by branding flags. It saves connection settings,
 * then runs the session login on a worker thread. Afterwards, successful logins store the
 * credentials, failures clear tokens, and completion is reported back through the fragment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters {
	public class LoginFragmentPresenter : FragmentPresenter<ILoginFragment> {
        private readonly UcSession _session;
		private readonly IApplication _app;
		/// <summary>
		/// Loaded once in the constructor; used both to build the country list shown to the user
		/// and to look up the phone code sent at login.
		/// </summary>
		private Country[] _countries;

		/// <summary>
		/// Login fragment presenter constructor.
		/// </summary>
		/// <param name="session">SDK session thinier object.</param>
		/// <param name="app">Application object.</param>
		/// <param name="parent">View presenter parent.</param>
		public LoginFragmentPresenter( UcSession session, IApplication app, IViewPresenter parent ) : base( parent ) {
			_session = session;
			_app = app;

			_countries = AreaProvider.Default.GetCountries();
#pragma warning disable CC0022 // Should dispose object
            this.ApplyBranding();
#pragma warning restore CC0022
        }

        /// <summary>
        /// When this is non-empty it replaces whatever the user typed as server at login, and the
        /// server field is made read-only in LoadLoginData.
        /// </summary>
        [Brandable("ProfileServerString")]
        public string Server { get; set; }

        [Brandable("LoginWindowResetPasswordUrlString")]
        public string ResetPasswordUrl { get; set; }

		[Brandable("LoginConnectionMethodStringArray")]
		public string[] ConnectionMethods { get; set; }

		[Brandable("LoginAdvancedOptionsStringArray")]
		public LoginAdvancedOptions AdvancedOptions { get; set; }

		[Brandable("LoginDirectoryModeStringArray")]
		public string[] DirectoryModes { get; set; }

		protected override void OnAttachFragment() {
			// Load failures are logged; the PerformLogin subscription below is made either way.
			base.OnAttachFragment();
			
			try {
				LoadLoginData( Fragment );
			}
			catch( Exception ex ) {
				Logger.Exception( ex );
			}
			Fragment.PerformLogin += ViewOnPerformLogin;
		}

		protected override void OnDetachFragment() {
			base.OnDetachFragment();
			// Unsubscribing mirrors the subscription in OnAttachFragment so a detached fragment no
			// longer triggers logins.
			Fragment.PerformLogin -= ViewOnPerformLogin;
		}

		/// <summary>
		/// Copies stored login preferences and branding choices into the fragment; any exception
		/// here is caught and logged by OnAttachFragment.
		/// </summary>
		private void LoadLoginData( ILoginFragment f ) {
			var preferences = Preferences.Default;

			// Decrypt only once
			string oldPwd = preferences.GetEncryptedOrLegacyStringOrDie( (PreferencesKey)"Login.Password", true );
			// A non-empty NewPassword wins over Password when filling the fragment; a successful
			// login stores the password under Login.Password and empties NewPassword.
			string newPwd = preferences.GetEncryptedOrLegacyStringOrDie( (PreferencesKey)"Login.NewPassword", true );
			string clientSecret = preferences.GetEncryptedOrLegacyStringOrDie( (PreferencesKey)"Login.ClientSecret", true );

			f.Username = preferences.TryGetEncryptedOrUnencryptedString( (PreferencesKey)"Login.Username" );
			f.Password = newPwd.IsNullOrEmpty() ? oldPwd : newPwd;
			// && binds tighter than ||, so this reads (stored Auto and not TapiConfiguration) or
			// NoUi or Relogin; e.g. Login.Auto "True" with TapiConfiguration set gives false
			// unless NoUi or Relogin is set.
			f.AutoLogin = preferences.GetString( (PreferencesKey)"Login.Auto" ).ToSafe( false ) && ! UcEnvironment.TapiConfiguration || UcEnvironment.NoUi || UcEnvironment.Relogin;
			f.Server = preferences.GetString( (PreferencesKey)"Login.Server" );
			f.Extension = preferences.GetString( (PreferencesKey)"Login.Extension" );
            f.UseProxy = preferences.GetString( (PreferencesKey)"Misc.UseProxy" ).ToSafe( true );
			f.IgnoreInvalidCertificates = preferences.GetString( (PreferencesKey)"Misc.IgnoreInvalidCertificates" ).ToSafe( false );
			f.AdvancedOptions = AdvancedOptions;
			f.AccountName = preferences.GetString( (PreferencesKey)"Login.AccountName" );
			f.ClientId = preferences.GetString( (PreferencesKey)"Login.ClientId" );
			f.ClientSecret = clientSecret;
			f.ResetPasswordUrl = ResetPasswordUrl;

			var country = preferences.GetString( (PreferencesKey)"Login.Country" );
			// Countries are shown sorted by display name; the raw _countries array keeps its
			// original order for the phone-code lookup.
			var countries = _countries.Select( s => new CountryViewModel( s ) ).OrderBy( o => o.DisplayName ).ToArray();
			// With no stored country, the platform language's two-letter language code is used as
			// the selection; e.g. a "fr-FR" language yields "fr".
			if( country.IsNullOrEmpty() ) {
				var CULanguage = LocalizationUtils.CreateCultureInfo( Platform.Current.Language );
				country = CULanguage.TwoLetterISOLanguageName.ToLower();
			}
			f.Countries = countries;
			f.SelectedCountryTwoLetterCode = country;

			// In selector mode the branded access-code map translates the product code, and ??
			// keeps the raw code when the map yields null.
			if( UcEnvironment.ProductCodeSelectorMode ) {
				var ProductMappings = Branding.Login.AccessCodeMap.Value;
				f.ProductCode = ProductMappings[ UcEnvironment.ProductCodeOrOverride ] ?? UcEnvironment.ProductCodeOrOverride;
			}
			else {
				f.ProductCode = UcEnvironment.ProductCodeOrOverride;
			}

			f.CanChangeProductCode = UcEnvironment.CanChangeProductCode;
			// The server can be edited only when branding supplies none.
			f.CanChangeServer = Server.IsNullOrEmpty();

			var connectionMethods = new System.Collections.Generic.HashSet<ConnectionMethod>();
			// Only branded strings that parse as ConnectionMethod are kept; unparseable entries
			// are skipped and duplicates collapse in the set.
			ConnectionMethods.ToEnumerableWithNullCheck().ForEach( s => { if( s.TryToEnum<ConnectionMethod>( out var cm ) ) connectionMethods.Add( cm ); } );
			// The fragment is offered just the enum values that appear in the branded set.
			var fCs = EnumViewModel.FromEnum<ConnectionMethod>( fc => connectionMethods.Contains( fc ) ).ToArray();
			var cMethod = 
				Preferences.Default.GetStringOrDefault( "Login.ConnectionMethod" ).ToSafeEnum( ConnectionMethod.Client );

			f.ConnectionMethods = fCs;
			// connectionMethods.First() throws when no branded connection method parses; the
			// exception reaches the catch in OnAttachFragment, which logs it.
			f.SelectedConnectionMethod = (connectionMethods.Contains( cMethod ) ? cMethod : connectionMethods.First()).ToString();

			var directoryModes = new System.Collections.Generic.HashSet<DirectoryMode>();
			DirectoryModes.ToEnumerableWithNullCheck().ForEach( s => { if( s.TryToEnum<DirectoryMode>( out var dm ) ) directoryModes.Add( dm ); } );
			var fMs = EnumViewModel.FromEnum<DirectoryMode>( fm => directoryModes.Contains( fm ) ).ToArray();
			var mode = 
				Preferences.Default.GetStringOrDefault( "Login.DirectoryMode" ).ToSafeEnum( DirectoryMode.AutoDetect );

			f.DirectoryModes = fMs;
			// Same rule for directory modes: an empty or unparseable branding list throws here.
			f.SelectedDirectoryMode = (directoryModes.Contains( mode ) ? mode : directoryModes.First()).ToString();

		}

		/// <summary>
		/// Written before the login attempt, so server, proxy, certificate and mode choices persist
		/// even when login fails.
		/// </summary>
		private void SavePreLoginData( ILoginFragment f ) {
			var preferences = Preferences.Default;

			preferences.SetString( (PreferencesKey)"Login.Server", f.Server );
			preferences.SetString( (PreferencesKey)"Misc.UseProxy", f.UseProxy.ToString() );
			preferences.SetString( (PreferencesKey)"Misc.IgnoreInvalidCertificates", f.IgnoreInvalidCertificates.ToString() );
			preferences.SetString( (PreferencesKey)"Login.ConnectionMethod", f.SelectedConnectionMethod.ToEnum<ConnectionMethod>().ToString() );
			preferences.SetString( (PreferencesKey)"Login.DirectoryMode", f.SelectedDirectoryMode.ToEnum<DirectoryMode>().ToString() );
		}

		/// <summary>
		/// On failure only tokens are cleared, and the previously stored credentials stay as they
		/// were. On success the entered values are stored; under OAuth Login.Auto is forced to
		/// True, and client ID and secret are stored as null unless OAuth is on and the field is
		/// shown.
		/// </summary>
		private void SavePostLoginData( ILoginFragment f, Exception exception ) {
			var preferences = Preferences.Default;

			if( exception != null ) {
				preferences.ClearTokens();
			}
			else {
				preferences.SetString( (PreferencesKey)"Login.Auto", Branding.OAuth.IsOauthEnabled.Value ? bool.TrueString : f.AutoLogin.ToString() );
				preferences.SetEncryptedString( (PreferencesKey)"Login.Username", f.Username?.Trim() );
				preferences.SetString( (PreferencesKey)"Login.Extension", f.Extension?.Trim() );
                preferences.SetEncryptedString( (PreferencesKey)"Login.Password", f.Password?.Trim() );
                preferences.SetEncryptedString( (PreferencesKey)"Login.NewPassword", String.Empty );
                preferences.SetString( (PreferencesKey)"Login.ClientId", Branding.OAuth.IsOauthEnabled.Value && Branding.Login.ShowClientId.Value ? f.ClientId?.Trim() : null );
                preferences.SetEncryptedString( (PreferencesKey)"Login.ClientSecret", Branding.OAuth.IsOauthEnabled.Value && Branding.Login.ShowClientSecret.Value ? f.ClientSecret?.Trim() : null );
				preferences.SetString( (PreferencesKey)"Login.Country", f.SelectedCountryTwoLetterCode );
				preferences.SetString( (PreferencesKey)"Login.AccountName", f.AccountName );
			}
		}

        /// <summary>
        /// Exceptions from the login path are captured into ex rather than thrown, and the finally
        /// block always saves post-login data and reports completion.
        /// </summary>
        private async void ViewOnPerformLogin( object sender, LoginAsyncEventArgs e ) {
			Exception ex = null;
			try {
				var server = Server;
				if( server.IsNullOrEmpty() ) {
					server = Fragment.Server?.Trim();
				}
				// Fragment values are read before the first await, since ConfigureAwait(false)
				// lets the rest run off the calling thread; later fragment access goes through
				// OnFragment.
				var username = Fragment?.Username;
				var clientId = Fragment?.ClientId;
				var clientSecret = Fragment?.ClientSecret;
				var password = Fragment?.Password;
				var ext = Fragment?.Extension;
				var countryCode = Fragment?.SelectedCountryTwoLetterCode;
				var accountName = Fragment?.AccountName;

				// If the starting callback returns false no login is attempted, and completion is
				// still reported with a null exception.
				if( await e.InvokeStarting().ConfigureAwait( false ) ) {
					// Under OAuth the username and password are sent as null, and the client ID
					// and secret are sent only when branding shows those fields; without OAuth the
					// username depends on ShowUser and the client ID and secret are null.
					var creds = new LoginCredentials {
						Server = server,
						AccountName = accountName,
						// Username is not relevant for OAuth
						Username = Branding.OAuth.IsOauthEnabled.Value || ! Branding.Login.ShowUser.Value ? null : username?.Trim(),
						// Client Id/Secret are only relevant for OAuth
						ClientId = Branding.OAuth.IsOauthEnabled.Value && Branding.Login.ShowClientId.Value ? clientId?.Trim() : null,
						ClientSecret = Branding.OAuth.IsOauthEnabled.Value && Branding.Login.ShowClientSecret.Value ? clientSecret?.Trim() : null,
						// Password is not relevant for OAuth
                        Password = Branding.OAuth.IsOauthEnabled.Value ? null : password?.Trim(),
                        Extension = Branding.Login.ShowExtension.Value ? ext?.Trim() : null,
						// Phone code only sent if requested in branding
						CountryPhoneCode = Branding.Login.ShowCountry.Value ?
							_countries.FirstOrDefault( f => f.TwoLetterCode?.Equals( countryCode ) == true )?.PhoneCode : null
					};
					SavePreLoginData( Fragment );
                    
                    // Task.Run moves the synchronous Login call onto a worker thread; e.IsAuto
                    // tells the session whether this was an automatic login.
                    await Task.Run( () => _session.Login( creds, e.IsAuto ) ).ConfigureAwait( false );
				}
			}
			catch( Exception exception ) {
				ex = exception;
			}
			finally {
				// Relogin is cleared whatever the outcome, so it no longer forces AutoLogin in a
				// later LoadLoginData.
				UcEnvironment.Relogin = false;
				OnFragment( f => {
					SavePostLoginData( f, ex );
					if( _session.IsLoggedIn ) {
						// LoggedIn is raised on a worker thread without awaiting, so
						// InvokeCompleted does not wait for its handlers.
						Task.Run( () => _session.RaiseLoggedIn() );
					}
					e.InvokeCompleted( ex );
				} );
			}
		}
	}
}
