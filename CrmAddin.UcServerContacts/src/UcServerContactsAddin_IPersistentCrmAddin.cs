/*
 * Manages the connection to the UC server. LoadWithCredentials stores the credentials, and
 * TryOrRetry opens a logged-in client on first use and runs each operation under the lock. If an
 * operation fails, TryOrRetry reconnects and retries it once. DropClient tears a client down,
 * CreateConnectedClient sets one up, and the Sent and Received handlers pass raw traffic to the
 * data log.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Device.UcServer.Client;
using Device.UcServer.Client.EventArgs;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.UcServerContacts
{
    public partial class UcServerContactsAddin
    {
        private const string AddinDescription = "Shared Contacts";
        public override string Description => AddinDescription;
        /// <summary>
        /// Loading from storage is rejected; LoadWithCredentials is the way to load this add-in.
        /// </summary>
        public override Task Load(IKeyValueStorage storage) => throw new NotSupportedException();
        public override async Task Unload()
        {
            // Taking the lock makes teardown wait until any running operation has finished with
            // the client.
            using (await _clientLock.LockAsync())
            {
                await DropClient(_client);
            }
        }

        public Task LoadWithCredentials(LoginCredentials creds, string partnerId)
        {
            // The credentials are only stored here. The connection opens on the first TryOrRetry
            // call, which reads them, so this must run before any search, save or delete.
            Credentials = creds;
            return Task.CompletedTask;
        }

        private static async Task DropClient(UcClient c)
        {
            try
            {
                if (c != null)
                {
                    // The handlers are cleared before Disconnect, so the logging callbacks do not
                    // receive the teardown traffic.
                    c.ClearEvents(nameof(c.Sent));
                    c.ClearEvents(nameof(c.Received));
                    await c.Disconnect();
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            finally
            {
                // Dispose runs even if the disconnect throws; a null client is skipped.
                c?.Dispose();
            }
        }

        private static async Task<UcClient> CreateConnectedClient(LoginCredentials c,
            Action<UcDataEventArgs> onSent = null, Action<UcDataEventArgs> onReceived = null)
        {
            var client = new UcClient {Host = c.Server};
            if (onSent != null)
            {
                // The handlers are attached before Connect, so connect and login traffic is logged
                // as well.
                client.Sent += (e, args) => { onSent(args); };
            }

            if (onReceived != null)
            {
                client.Received += (e, args) => { onReceived(args); };
            }
            try
            {
                await client.Connect();
                await client.Login("Uc Contacts Client", c.Username, c.Password);
            }
            catch
            {
                // If connect or login fails, the client is torn down and the exception is
                // rethrown, so callers never receive a half-set-up client.
                await DropClient(client);
                throw;
            }
            return client;
        }

        /// <summary>
        /// Calls are serialized under the AsyncLock, which is not reentrant, so a callback must not
        /// call TryOrRetry or Unload. On the first failure the client is dropped, a new one is
        /// connected and the callback runs once more. A second failure propagates to the caller.
        /// </summary>
        private async Task<T> TryOrRetry<T>(Func<UcClient, Task<T>> callback)
        {
            using (await _clientLock.LockAsync())
            {
                if (_client == null)
                {
                    _client = await CreateConnectedClient(Credentials, ClientOnSent, ClientOnReceived);
                }
                try
                {
                    return await callback(_client);
                }
                catch
                {
                    await DropClient(_client);
                    try
                    {
                        _client = await CreateConnectedClient(Credentials, ClientOnSent, ClientOnReceived);
                        return await callback(_client);
                    }
                    catch
                    {
                        await DropClient(_client);
                        // Clearing the field makes the next call start with a fresh connection.
                        _client = null;
                        throw;
                    }
                }
            }
        }

        private void ClientOnReceived(UcDataEventArgs e)
        {
            DataLogger.Log("UcServerContacts", DataDirection.Received, e.Buffer, Encoding.Default);
        }

        private void ClientOnSent(UcDataEventArgs e)
        {
            DataLogger.Log("UcServerContacts", DataDirection.Sent, e.Buffer, Encoding.Default);
        }
    }
}
