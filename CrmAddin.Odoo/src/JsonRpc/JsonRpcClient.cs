/*
 * Talks to an Odoo server over JSON-RPC. CreateClientAsync asks for the server version, logs in
 * and stores the returned user id. Authenticated calls go through CallAsync, which puts the
 * database, user id and password in front of the arguments and passes them to CallAnonymousAsync.
 * CallAnonymousAsync posts to the "jsonrpc" endpoint using snake_case serializer settings and
 * turns both HTTP failures and server errors into OdooException. The constructor is private, so
 * every instance comes from the factory with its user id already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Odoo.JsonRpc
{
    internal class JsonRpcClient
    {
        private readonly string _db;

        private readonly string _password;

        private int _uid;

        private readonly HttpClient _http;

        internal static async Task<JsonRpcClient> CreateClientAsync(HttpClient httpClient, string database,
            string username, string password)
        {
            var client = new JsonRpcClient(httpClient, database, password);
            // An HTTP failure here surfaces as the address error from CallAnonymousAsync, before
            // any credentials are sent.
            var version = await client.CallAnonymousAsync<VersionResult>("common", "version", Array.Empty<object>()).ConfigureAwait(false);
            Logger.Debug($"Attempting log in to Odoo server version '{version.ServerVersion}'...");
            try
            {
                var uid = await client.CallAnonymousAsync<int>("common", "login", new object[] { database, username, password }).ConfigureAwait(false);
                Logger.Debug($"... logged in as user id {uid}");
                client._uid = uid;
            }
            catch (JsonReaderException ex)
            {
                throw new OdooException("Check your credentials and retry", ex);
            }

            return client;
        }
        private JsonRpcClient(HttpClient httpClient, string database, string password)
        {
            _http = httpClient;
            _db = database;
            _password = password;
        }

        internal async Task<T> CallAnonymousAsync<T>(string service, string method, object[] args)
        {
            // The service, method and args go in the request's params dictionary.
            var call = new JsonRpcCall(new Dictionary<string, object>
            {
                {"service", service},
                {"method", method},
                {"args", args}
            });
            try
            {
                var result = await _http.PostJsonForResultAs<JsonRpcResult<T>>("jsonrpc", call, null,
                    SerializerSettings).ConfigureAwait(false);

                EnsureSuccess(result);
                return result.Result;
            }
            catch (HttpResponseException ex)
            {
                throw new OdooException("Check the address and retry", ex);
            }
        }

        /// <summary>
        /// The caller name defaults through CallerMemberName, so it is always CallAnonymousAsync,
        /// the only place this is called.
        /// </summary>
        private static void EnsureSuccess<T>(JsonRpcResult<T> result, [CallerMemberName] string caller = "")
        {
            if (result.Error != null)
            {
                Logger.Error($"Odoo JSON RPC {result.Jsonrpc}: {caller} failed with error: {result.Error.Code} {result.Error.Message}", caller);
                if (result.Error.Data != null)
                {
                    Logger.Trace($"Odoo JSON RPC error data: Args = [{string.Join(",", result.Error.Data.Arguments).Trim()}], Msg = {result.Error.Data.Message}, Name = {result.Error.Data.Name}, Debug = {result.Error.Data.Debug}, Ctx = {result.Error.Data.Context?.ToString() ?? "(none)"}", caller);
                }
                // The message prefers the error data's message, then the error's own message, then
                // a fixed fallback text.
                throw new OdooException(result.Error.Data?.Message ?? result.Error.Message ?? "Odoo server returned an unknown error");
            }
        }

        internal async Task<T> CallAsync<T>(string service, string method, object[] args)
        {
            // For example, the arguments { model, "create", vals } become { db, uid, password,
            // model, "create", vals }.
            return await CallAnonymousAsync<T>(service, method, new object[] { _db, _uid, _password }.Concat(args).ToArray()).ConfigureAwait(false);
        }

        internal async Task<FieldDef[]> FieldsGetAsync(string model, string[] fields = null, string[] attributes = null)
        {
            var defaultAttributes = new string[]{"readonly", "required", "searchable", "sortable", "store", "string", "name"};
            
            // The default attribute list applies only when attributes is null, and fields is
            // passed through unchanged even when null.
            var result = await CallAsync<Dictionary<string, FieldDef>>("object", "execute", new object[] { model, "fields_get", fields, 
                attributes ?? defaultAttributes }).ConfigureAwait(false);
            foreach (var pair in result)
            {
                // A field without a Name takes its dictionary key, so the returned array keeps the
                // field names that the dictionary keys carried.
                if (string.IsNullOrEmpty(pair.Value.Name)) 
                    pair.Value.Name = pair.Key;
            }

            return result.Values.ToArray();
        }

        internal async Task<T[]> SearchAndReadAsync<T>(string model, Criterion[] args, string[] fields, int offset = 0,
            int? limit = null, string order = null)
        {
            // Each criterion is sent as its Value. A null args array throws before any request is
            // made.
            return await CallAsync<T[]>("object", "execute", new object[] {model, "search_read", args.Select(a=> a.Value).ToArray(), 
                fields, offset, limit, order}).ConfigureAwait(false);
        }

        internal async Task<long> CreateAsync(string model, object vals)
        {
            var result = await CallAsync<long>("object", "execute", new object[] {model, "create", vals})
                .ConfigureAwait(false);

            // A returned id of 0 is treated as a failed create.
            if (result == 0)
            {
                throw new OdooException("Could not create record");
            }

            return result;
        }

        /// <summary>
        /// Because of DefaultValueHandling.Ignore, serialized object members that hold their
        /// default value, such as 0, false or null, are left out of the request.
        /// </summary>
        internal static JsonSerializerSettings SerializerSettings { get; } = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            },
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
    }
}
