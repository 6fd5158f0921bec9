/*
 * Runs paged LDAP searches over one lazily created connection, which is kept between calls or
 * closed after each one depending on the stay-connected flag. DoPagedSearchAsync takes the
 * semaphore and builds the paged-results control from the caller's cookie. It then readies the
 * connection (connect, then bind if a username is set) and returns the page along with the
 * server's next cookie. Connection and bind failures come back as returned exceptions rather than
 * thrown ones, and each path allows exactly one retry. TestConnectionAsync goes through the same
 * readying path without searching.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Novell.Directory.Ldap;
using Novell.Directory.Ldap.Asn1;
using Novell.Directory.Ldap.Controls;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Ldap
{
	internal class LdapClient : IDisposable
	{
		#region Static Methods

		/// <summary>
		/// Parses the URL as absolute, so a relative or malformed URL throws here. SSL is switched
		/// on for the ldaps scheme, and also for port 636 under any scheme. The connection is
		/// returned whether or not it opened, so callers must check Connected.
		/// </summary>
		private static async Task<LdapConnection> CreateConnectionAsync(string url, bool validateCertificates, int timeout)
		{
			var uri = new Uri(url, UriKind.Absolute);
			var ldapOptions = new LdapConnectionOptions();
			if (uri.Scheme == "ldaps" || uri.Port == 636)
			{
				ldapOptions.UseSsl();
			}

			if (!validateCertificates)
			{
				// Accepts every server certificate, only logging its details.
				ldapOptions.ConfigureRemoteCertificateValidationCallback((caller, cert, chain, errors) =>
				{
					Logger.Trace($"Not validating remote certificate: {caller}. Certificate: {cert}. Chain: {chain}. SSL Policy Errors: {errors}");
					return true;
				});
			}

			var ldap = new LdapConnection(ldapOptions) { ConnectionTimeout = timeout };
			var port = uri.Port != -1 ? uri.Port : "ldaps".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase) ? 636 : 389;
			await ldap.ConnectAsync(uri.Host, port).ConfigureAwait(false);
			if (ldap.Connected)
			{
				Logger.Trace($"Connected to LDAP server: {ldap.Host} on port {ldap.Port}.");
				if (ldap.SecureSocketLayer)
				{
					Logger.Trace($"LDAP connection is secure: TLS = {ldap.Tls}.");
				}
				else
				{
					Logger.Trace("LDAP connection is not secure.");
				}
			}
			return ldap;
		}

		/// <summary>
		/// Returns null on success and the last bind exception otherwise. With retry set, a failed
		/// bind is tried once more with retry off, so there are at most two attempts.
		/// </summary>
		private static async Task<Exception> BindAsync(LdapConnection connection, string username, string password, bool retry)
		{
			try
			{
				await connection.BindAsync(LdapConnection.Ldap_V3, username, password).ConfigureAwait(false);
				if (connection.ProtocolVersion == 0)
				{
					Logger.Trace("LDAP is not authenticated.");
				}
				else
				{
					Logger.Trace($"LDAP is authenticated using protocol version: {connection.ProtocolVersion}. Bound = {connection.Bound}. User = {connection.AuthenticationDn}");
				}

				return null;
			}
			catch (Exception ex)
			{
				if (retry)
				{
					Logger.Error("Failed to bind to LDAP server. Retrying one time. Error: " + ex.Message);
					return await BindAsync(connection, username, password, false).ConfigureAwait(false);
				}

				return ex;
			}
		}

		/// <summary>
		/// With no cookie, encodes the first-page control value by hand as a sequence of the page
		/// size and an empty cookie. With a cookie, it uses the library constructor for a later
		/// page.
		/// </summary>
		internal static SimplePagedResultsControl CreateSimplePagedSearchControl(bool critical, int pageSize, byte[] cookie = null)
		{
			if (cookie == null || cookie.Length == 0)
			{
				var value = new Asn1Sequence(2);
				value.Add(new Asn1Integer(pageSize));
				value.Add(new Asn1OctetString(SimplePagedResultsControl.GetEmptyCookie));

				var lberEncoder = new LberEncoder();
				var encoding = value.GetEncoding(lberEncoder);
				return new SimplePagedResultsControl("1.2.840.113556.1.4.319", critical, encoding);
			}

			return new SimplePagedResultsControl(pageSize, cookie);
		}

		#endregion

		private readonly string _serverUrl;
		private readonly bool _validateServerCert;
		private readonly int _timeoutMs;
		private readonly string _username;
		private readonly string _password;
		private readonly bool _stayConnected;
		private readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Created by ReadyConnectionAsync and reset to null by CloseConnection. Searches only
		/// touch it while holding the semaphore.
		/// </summary>
		private LdapConnection _connection;
		private bool _disposed;

		internal LdapClient(string serverUrl, bool validateServerCert, int timeoutMs, string username, string password, bool stayConnected)
		{
			_serverUrl = serverUrl;
			_validateServerCert = validateServerCert;
			_timeoutMs = timeoutMs;
			_username = username;
			_password = password;
			_stayConnected = stayConnected;
		}

		/// <summary>
		/// Drops a connection that has gone away and connects when none exists. It binds only when
		/// not yet bound and a username is given, so an empty username leaves the connection
		/// anonymous. Bind failures return at once because BindAsync did its own retry. Other
		/// errors get one more full attempt when retry is set.
		/// </summary>
		private async Task<Exception> ReadyConnectionAsync(bool retry)
		{
			try
			{
				if (_connection != null && !_connection.Connected)
				{
					Logger.Trace("Not connected to LDAP server. Recreating connection...");
					CloseConnection();
				}

				if (_connection == null)
				{
					_connection = await CreateConnectionAsync(_serverUrl, _validateServerCert, _timeoutMs).ConfigureAwait(false);
					if (!_connection.Connected)
					{
						throw new LdapException("Failed to connect to LDAP server.");
					}
				}

				if (!_connection.Bound && !string.IsNullOrEmpty(_username))
				{
					var bindException = await BindAsync(_connection, _username, _password, retry).ConfigureAwait(false);
					if (bindException != null)
					{
						retry = false;
						return bindException;
					}
				}

				return null;
			}
			catch (Exception ex)
			{
				if (retry)
				{
					Logger.Warning("Could not ready LDAP connection. Retrying one time. Error: " + ex.Message);
					return await ReadyConnectionAsync(false).ConfigureAwait(false);
				}

				return ex;
			}
		}

		/// <summary>
		/// Does nothing when there is no connection, so it can be called repeatedly. Nulling the
		/// field makes the next ReadyConnectionAsync reconnect.
		/// </summary>
		private void CloseConnection()
		{
			if (_connection != null)
			{
				if (_connection.Connected)
				{
					Logger.Trace("Disconnecting from LDAP server...");
					_connection.Disconnect();
				}

				Logger.Trace("Disposing of LDAP connection...");
				_connection.Dispose();
				_connection = null;
			}
		}

		internal async Task<(LdapEntry[], byte[])> DoPagedSearchAsync(string dn, LdapSearchScope scope, string filter, int pageSize, bool retry, byte[] pageCookie = null)
		{
			var locked = false;
			try
			{
				// Waits at most the timeout for the single search slot. locked records whether
				// finally must release it.
				locked = await _locker.WaitAsync(_timeoutMs).ConfigureAwait(false);
				if (!locked)
				{
					throw new TimeoutException("Timed out waiting for another search to finish.");
				}

				var constraints = new LdapSearchConstraints { TimeLimit = _timeoutMs };
				// A null cookie asks for the first page, and a cookie from a previous result asks
				// for the next page.
				var searchControl = pageCookie == null
					? CreateSimplePagedSearchControl(false, pageSize)
					: new SimplePagedResultsControl(pageSize, pageCookie);
				constraints.SetControls(searchControl);

				var nextCookie = searchControl?.Cookie ?? SimplePagedResultsControl.GetEmptyCookie;
				Logger.Trace($"Sending search request. Base: {dn}. Scope: {scope}. Filter: {filter}. Cookie: [{BitConverter.ToString(nextCookie)}].");

				var bindException = await ReadyConnectionAsync(retry).ConfigureAwait(false);
				if (bindException != null)
				{
					retry = false;
					throw bindException;
				}

				var timer = Stopwatch.StartNew();
				var response = await _connection.SearchAsync(dn, (int)scope, filter, null, false, constraints).ConfigureAwait(false);
				var results = await response.ToArrayAsync().ConfigureAwait(false);
				timer.Stop();

				Logger.Trace($"Search returned {results.Length} entries in {timer.Elapsed:g}.");
				// Returns the server's paged-results cookie for the next call, or null when the
				// response carries no such control.
				var cookie = response.ResponseControls?.FirstOrDefault(c => c is SimplePagedResultsControl) as SimplePagedResultsControl;
				return (results, cookie?.Cookie);
			}
			catch (Exception e) when (retry)
			{
				// Discards the connection and releases the semaphore before recursing with retry
				// off, because the recursive call waits on the semaphore again. Clearing locked
				// stops this frame's finally from releasing a second time.
				Logger.Warning("Search failed. Retrying one time. Error: " + e.Message);
				CloseConnection();
				if (locked)
				{
					_locker.Release();
					locked = false;
				}

				return await DoPagedSearchAsync(dn, scope, filter, pageSize, false, pageCookie).ConfigureAwait(false);
			}
			finally
			{
				// Without stayConnected, every search ends disconnected, including one that went
				// through a retry.
				if (!_stayConnected)
				{
					CloseConnection();
				}

				if (locked)
				{
					_locker.Release();
				}
			}
		}

		#region IDisposable implementation

		/// <summary>
		/// Disposes the semaphore, so a search after Dispose fails when it waits on it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					CloseConnection();
					_locker.Dispose();
				}

				_disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Throws the readying error without retrying. It closes the connection afterwards unless
		/// stayConnected is set, and it does not take the semaphore.
		/// </summary>
		internal async Task TestConnectionAsync()
		{
			var ex = await ReadyConnectionAsync(false).ConfigureAwait(false);
			if (ex != null)
			{
				throw ex;
			}

			if (!_stayConnected)
			{
				CloseConnection();
			}
		}
	}
}
