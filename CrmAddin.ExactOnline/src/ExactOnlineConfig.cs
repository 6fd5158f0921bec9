/*
 * Builds and drives the settings panel for a CRM add-in that connects to a remote service over
 * OAuth. LoadConfig fills the controls from stored settings and, when saved tokens exist, checks
 * them in the background and lists the divisions. The authorize button runs an embedded-browser
 * OAuth flow that ends in the same check. SaveConfig writes the controls back into the settings
 * object that LoadConfig created, so LoadConfig must run first. The token field and the settings
 * object are shared by these paths, and refreshed tokens are saved as they change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ExactOnline
{
	public class ExactOnlineConfig : CrmConfiguration, IDisposable
	{
		/// <summary>
		/// Holds the controls in display order; Controls hands out a new array copy each time.
		/// </summary>
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private OptionList _serverList;
		private TextBox _clientIdTextBox;
		private TextBox _clientSecretTextBox;
		private Button _authorizeButton;
		private Tip _state;
		private OptionList _division;
		private OptionList _entityTypes;

		private ExactOnlineSettings _currentSettings;
		/// <summary>
		/// Current OAuth tokens, set from stored JSON, by the authorize flow or by refresh events,
		/// and serialized on save.
		/// </summary>
		private OAuthResult _tokens;
		/// <summary>
		/// Lets a pending authorization be cancelled; a new one is made on each click.
		/// </summary>
		private CancellationTokenSource _cancelAuth;

		public ExactOnlineConfig( ExactOnlineAddin addin ) : base( addin )
		{
			CreateControls();
		}

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig( IKeyValueStorage storage )
		{
			// Stamps the settings format version before the control values are copied in.
			_currentSettings.Version = 2;
			_currentSettings.ClientId = _clientIdTextBox.Value;
			_currentSettings.ClientSecret = _clientSecretTextBox.Value;
			_currentSettings.Server = _serverList.Text;
			_currentSettings.Tokens = _tokens?.Json?.ToString();
			// This is a snapshot of the current selection, so each Except and the stored
			// EnabledEntityTypeNames keep the values read at save time.
			var enabledEntityTypeNames = _entityTypes.Items.Where( li => li.Selected ).Select( li => li.Value as string ).ToList();
			// If any previously enabled entity type has been turned off, LastDivisionMoveDate is
			// set to the maximum date.
			if ( _currentSettings.EnabledEntityTypeNames.Except( enabledEntityTypeNames ).Any() )
			{
				_currentSettings.LastDivisionMoveDate = DateTime.MaxValue;
			}
			// Newly enabling Contacts alone leaves AccountsTimestamp unchanged; newly enabling any
			// other type resets it.
			if ( enabledEntityTypeNames.Except( _currentSettings.EnabledEntityTypeNames ).Any( t => !"Contacts".Equals( t, StringComparison.OrdinalIgnoreCase ) ) )
			{
				_currentSettings.AccountsTimestamp = 0;	// force a full reload
			}
			// If no division is selected, FirstOrDefault returns null and the saved DivisionCode
			// is kept.
			_currentSettings.DivisionCode = ( _division.SelectedValues.FirstOrDefault() as Types.Division )?.Code ?? _currentSettings.DivisionCode;
			_currentSettings.EnabledEntityTypeNames = enabledEntityTypeNames;

			// Writing is done by the settings object against the given storage.
			return _currentSettings.SaveTo( storage );
		}

		/// <summary>
		/// Picks the first server whose label ends with the current region's two-letter code, with
		/// region GB also matching .co.uk. If none matches, it falls back to the last .com label in
		/// the list, and otherwise leaves the selection as it is. For example, region NL picks a
		/// label ending in .nl. Any error is only logged.
		/// </summary>
		private void AutoSelectServer()
		{
			try
			{
				string regionCode = "." + RegionInfo.CurrentRegion.TwoLetterISORegionName;
				bool found = false;
				int comIndex = -1;
				for ( int i = 0; i < _serverList.Items.Count; i++ )
				{
					var item = _serverList.Items[i];
					if ( item.Label.EndsWith( ".com", StringComparison.OrdinalIgnoreCase ) )
					{
						comIndex = i;
					}
					if ( item.Label.EndsWith( regionCode, StringComparison.OrdinalIgnoreCase ) || ( ".GB".Equals( regionCode, StringComparison.OrdinalIgnoreCase ) && item.Label.EndsWith( ".co.uk", StringComparison.OrdinalIgnoreCase ) ) )
					{
						found = true;
						_serverList.SelectedIndices = new[] { i };
						break;
					}
				}
				if ( !found && -1 != comIndex )
				{
					_serverList.SelectedIndices = new[] { comIndex };
				}
			}
			catch ( Exception ex )
			{
				Logger.Exception( ex );
			}
		}

		public override async Task LoadConfig( IKeyValueStorage storage )
		{
			// Without storage, a fresh settings object is used and no values are loaded.
			_currentSettings = ( storage == null ) ? new ExactOnlineSettings() : await ExactOnlineSettings.LoadAsync( storage ).ConfigureAwait( false );
			_clientIdTextBox.Value = _currentSettings?.ClientId ?? "";
			_clientSecretTextBox.Value = _currentSettings?.ClientSecret ?? "";
			if ( !string.IsNullOrEmpty( _currentSettings?.Server ) )
			{
				_serverList.Value = _currentSettings.Server;
			}
			else
			{
				AutoSelectServer();
			}
			if ( !string.IsNullOrEmpty( _currentSettings?.Tokens ) )
			{
				// Stored token JSON is rebuilt into a result object. The check runs on a
				// thread-pool task that is not awaited, so LoadConfig returns before the divisions
				// are listed.
				_tokens = new OAuthResult( null, Newtonsoft.Json.Linq.JObject.Parse( _currentSettings.Tokens ), null );
				_ = Task.Run( async () =>
				  {
					  try
					  {
						  await CheckTokensAndListDivisionsAsync().ConfigureAwait( true );
					  }
					  catch ( OAuthException ex )
					  {
						  Logger.Exception( ex );
						  // Shows the OAuth error message, or the inner exception's message when
						  // that is null; any other failure shows Not authorized.
						  _state.Value = "Error: " + ( ex.Message ?? ex.InnerException?.Message );
					  }
					  catch ( Exception ex )
					  {
						  Logger.Exception( ex );
						  _state.Value = "Not authorized";
					  }
				  } );
			}
			foreach ( var li in _entityTypes.Items )
			{
				// A type is selected unless the saved list exists and lacks it, compared
				// case-insensitively; null settings or a null list select every type.
				li.Selected = _currentSettings?.EnabledEntityTypeNames?.Contains( li.Value as string, StringComparer.OrdinalIgnoreCase ) != false;
			}
		}

		private void CreateControls()
		{
			// A server is chosen here already, and LoadConfig chooses again when no server was
			// saved.
			_serverList = new OptionList( ExactOnlineAddin.DefaultServers ) { Label = "Server", ListType = OptionList.OptionListType.ComboBox };
			AutoSelectServer();
			_clientIdTextBox = new TextBox() { Label = "Client id" };
			_clientSecretTextBox = new TextBox() { Label = "Client secret", IsPassword = true };
			_authorizeButton = new Button() { Label = "Authorize..." };
			_authorizeButton.Clicked += AuthorizeButton_Clicked;
			_state = new Tip() { Value = "Not authorized" };
			// Divisions start empty and are filled only after a successful token check.
			_division = new OptionList( Enumerable.Empty<Types.Division>() ) { Label = "Division", ListType = OptionList.OptionListType.ComboBox };
			_entityTypes = new OptionList( ExactOnlineSettings.AllEntityTypeNames ) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
			// All entity types start selected.
			_entityTypes.SelectedIndices = Enumerable.Range( 0, _entityTypes.Items.Count ).ToArray();

			_controls.Clear();
			_controls.AddRange( new BaseControl[] { _serverList, _clientIdTextBox, _clientSecretTextBox, _authorizeButton, _state, _division, _entityTypes } );
		}

		/// <summary>
		/// The button stays disabled while authorization runs and is re-enabled in finally whatever
		/// the outcome; a cancellation shows its own status instead of an error message.
		/// </summary>
		private async void AuthorizeButton_Clicked( object sender, EventArgs e )
		{
			try
			{
				_authorizeButton.Enabled = false;
				var oap = new OAuthParams
				{
					ClientId = _clientIdTextBox.Value,
					AuthorizeUri = _serverList.Text.TrimEnd( '/' ) + "/api/oauth2/auth",
					ResponseType = "code",
					RedirectUri = "https://callback.example:21049/ExactOnline/",
					CustomParams = new Dictionary<string, string> { ["force_login"] = "1" }
				};
				oap.BuildAuthorizeUri();
				// Any source left from an earlier click is disposed before the new one is made.
				_cancelAuth?.Dispose();
				_cancelAuth = new CancellationTokenSource();
				await DoOAuthUsingEmbeddedBrowser( oap, _cancelAuth.Token ).ConfigureAwait( true );
			}
			catch ( TaskCanceledException )
			{
				_state.Value = "Authorization cancelled";
			}
			catch ( Exception ex )
			{
				Logger.Exception( ex );
				_state.Value = ex.Message;
			}
			finally
			{
				_cancelAuth?.Dispose();
				_authorizeButton.Enabled = true;
			}
		}

		/// <summary>
		/// Runs the authorization-code flow in an embedded browser, exchanging the code at the
		/// selected server's token path, then verifies the new tokens by listing divisions. The
		/// lambda given to OAuthClient returns true only for HTTP 401 responses.
		/// </summary>
		private async Task DoOAuthUsingEmbeddedBrowser( OAuthParams oap, CancellationToken cancel )
		{
			using ( var oauthClient = new OAuthClient( Addin.GetDescription(), Addin.GetIcons(), ( hrm, ct ) => Task.FromResult( hrm.StatusCode == System.Net.HttpStatusCode.Unauthorized ) )
			{
				AuthorizationEndpoint = new Uri( oap.AuthorizeUri ),
				ClientId = oap.ClientId,
				ClientSecret = _clientSecretTextBox.Value,
				ExtraParameters = oap.CustomParams,
				GrantType = "authorization_code",
				RedirectEndpoint = new Uri( "https://callback.example:21049/ExactOnline/" ),
				ResponseMethod = OAuthResponseMethod.Query,
				TokenEndpoint = new Uri( _serverList.Text.TrimEnd( '/' ) + "/api/oauth2/token" )
			} )
			{
				_tokens = await oauthClient.AuthorizeAsync( cancel ).ConfigureAwait( true );
				// Logs only whether token JSON arrived, never the tokens themselves.
				Logger.Trace( $"Tokens received: {_tokens?.Json != null}" );
			}
			await CheckTokensAndListDivisionsAsync().ConfigureAwait( true );
		}

		/// <summary>
		/// Calls current/Me to learn the user's current division and customer name, then fetches
		/// the division list under that division's path into the picker and updates the status tip.
		/// </summary>
		private async Task CheckTokensAndListDivisionsAsync()
		{
			var tokenEndpoint = new Uri( _serverList.Text.TrimEnd( '/' ) + "/api/oauth2/token" );
			using ( var oauthClient = new OAuthClient( Addin.GetDescription(), Addin.GetIcons(), ( hrm, ct ) => Task.FromResult( hrm.StatusCode == System.Net.HttpStatusCode.Unauthorized ) )
			{
				ClientId = _clientIdTextBox.Value,
				ClientSecret = _clientSecretTextBox.Value,
				GrantType = "authorization_code",
				ResponseMethod = OAuthResponseMethod.Query,
				Tokens = _tokens,
				TokenEndpoint = tokenEndpoint
			} )
			{
				// When the client refreshes tokens, the new JSON goes into the settings and is
				// saved at once if they have storage, so a refresh is kept even without
				// SaveConfig.
				oauthClient.TokensChanged += ( sender, e ) =>
				{
					_tokens = oauthClient.Tokens;
					if ( _tokens.Json?.ToString() != null )
					{
						_currentSettings.Tokens = _tokens.Json.ToString();
						if ( _currentSettings.Storage != null )
						{
							_currentSettings.Save();
						}
					}
				};
				// Each request passes through a handler that adds a Bearer token from the OAuth
				// client, wrapped around the add-in's logging handler.
				using ( var restClient = HttpClientFactory.Default.CreateHttpClient( innerHandler => new AuthorizingHandler( ( Addin as ExactOnlineAddin ).CreateLoggingHttpHandler( innerHandler ), oauthClient.RetryRequired, oauthClient.GetAccessTokenAsync, "Bearer" ) ) )
				{
					restClient.BaseAddress = new Uri( _serverList.Text.TrimEnd( '/' ) + "/api/v1/" );
					restClient.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );

					var ok = Newtonsoft.Json.Linq.JObject.Parse( await restClient.GetStringAsync( "current/Me" ).ConfigureAwait( true ) );
					// This cast throws if the response has no CurrentDivision, and the callers'
					// catch blocks report it.
					var myCurrentDivisionCode = (int)ok.SelectToken( "d.results[0].CurrentDivision" );
					var customerNameOfMyCurrentDivision = (string)ok.SelectToken( "d.results[0].DivisionCustomerName" );
					ODataResponse<ODataResults<CrmAddin.ExactOnline.Types.Division>> r = await restClient.GetForResultAs<ODataResponse<ODataResults<CrmAddin.ExactOnline.Types.Division>>>( $"{myCurrentDivisionCode}/system/Divisions?$select=Code,Description" ).ConfigureAwait( true );
					_division.Items.Clear();
					foreach ( var t in r.D.Results )
					{
						// Each item is labelled Description (Code), trimmed, and is preselected
						// when its code equals the saved DivisionCode; for example, description
						// Main with code 123 gives Main (123).
						_division.Items.Add( new OptionList.ListItem( t, $"{t.Description} ({t.Code})".Trim(), t.Code == _currentSettings.DivisionCode, _division ) );
					}
					// If the saved code matched no division, the first item whose code equals the
					// current division is selected instead.
					if ( _division.SelectedIndices.Length == 0 )
					{
						foreach ( var t in _division.Items )
						{
							if ( ( t.Value as CrmAddin.ExactOnline.Types.Division ).Code == myCurrentDivisionCode )
							{
								t.Selected = true;
								break;
							}
						}
					}
					_state.Value = $"Connected to customer: {customerNameOfMyCurrentDivision} (current division = {myCurrentDivisionCode})";
				}
			}
		}

		/// <summary>
		/// Only managed disposal releases the cancellation source, and calls after the first do
		/// nothing.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if ( !disposedValue )
			{
				if ( disposing )
				{
					_cancelAuth?.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose( disposing: true );
			GC.SuppressFinalize( this );
		}

		#region IDisposable Support
		/// <summary>
		/// Set on the first Dispose so that repeated calls are ignored.
		/// </summary>
		private bool disposedValue = false;
		#endregion
	}
}
