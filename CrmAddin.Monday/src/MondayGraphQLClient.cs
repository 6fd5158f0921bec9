/*
 * Wraps the Monday GraphQL API behind fixed query and mutation strings. The constructor sets the
 * authorization, API version and base address on the HttpClient. Every call goes through
 * ExecuteQueryAsync, which posts the query with its variables and turns error fields in the
 * response into exceptions. The other methods build variables, run one of the constants and map
 * the returned data into Board, Folder, Item or ItemsPage objects. Board and folder listings page
 * through results 25 at a time, and sub-item creation can drop a rejected column and retry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Common.GraphQL;
using CrmAddin.Monday.Api.Types;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json.Linq;
namespace CrmAddin.Monday
{
    internal class MondayGraphQLClient : BaseGraphQLClient
    {
        #region Fields
        /// <summary>
        /// Fetches active boards 25 per page, with only columns of the listed types; the limit of
        /// 25 must stay equal to the page-size check in ListAllBoardsAsync.
        /// </summary>
        private const string BoardsQuery = @"query($pageNum: Int) {
            boards(page: $pageNum, state: active, limit: 25) {
                workspace {
                  id
                  name
                }
                id
                name
                type
                item_terminology
                items_count
                columns(types:[name, phone, text, long_text, board_relation]) {
                  id
                  type
                  title
                  archived
                  settings_str
                }
                board_folder_id
            }
        }";
        /// <summary>
        /// Its limit of 25 must stay equal to the page-size check in ListFoldersAsync.
        /// </summary>
        private const string FoldersQuery = @"query($pageNum: Int, $folderIds: [ID!]) { 
            folders(page: $pageNum, limit: 25, ids: $folderIds) {
                id
                name
                parent {
                  id
                }
            } 
        }";
        /// <summary>
        /// Unlike BoardsQuery, this requests location, link and email columns plus width, and
        /// leaves out board_relation columns.
        /// </summary>
        private const string BoardDefinitionQuery = @"query($boardIds: [ID!]) {
            boards(ids: $boardIds) {
                id
                item_terminology
                columns(types:[name, phone, text, long_text, location, link, email]) {
                  id
                  type
                  title
                  archived
                  settings_str
                  width
                }
                board_folder_id
            }
        }";
        /// <summary>
        /// Cursor-based paging: the cursor returned with one page is passed back as $cursor to
        /// fetch the next, and $columnIds limits which column values come back.
        /// </summary>
        private const string BoardCacheQuery = @"query($boardIds: [ID!], $limit: Int!, $cursor: String, $columnIds: [String!]) {
            boards(ids: $boardIds) {
                items_page(limit: $limit, cursor: $cursor) {
                    cursor
                    items {
                        id name state created_at updated_at column_values(ids:$columnIds) { id value text }
                    }
                }
            }
        }";
        /// <summary>
        /// Returns the same item fields as BoardCacheQuery, so the result deserializes into the
        /// same Item type.
        /// </summary>
        private const string CreateItemMutation = @"mutation($boardId: ID!, $itemName: String!, $columnValues: JSON, $columnIds: [String!]) {
            create_item(
                board_id: $boardId
                item_name: $itemName
                column_values: $columnValues
            ) { 
                id name state created_at updated_at column_values(ids:$columnIds) { id value text }
            }
        }";
        private const string CreateSubItemMutation = @"mutation($parentId: ID!, $name: String!, $columnValues: JSON) {
            create_subitem(
                parent_item_id: $parentId
                item_name: $name
                column_values: $columnValues
                create_labels_if_missing: false
              ) {
                id
              }
        }";
        private const string CreateUpdateMutation = @"mutation($itemId: ID!, $body: String!) {
            create_update(item_id: $itemId, body: $body) { id }
        }";
        private const string ItemFields = @"id name state created_at updated_at column_values(ids:$columnIds) { id value text }";
        #endregion
        #region Ctors
        /// <summary>
        /// These values go on the HttpClient handed to the base class, so they apply to every
        /// request it sends; the empty path in ExecuteQueryAsync resolves against this base
        /// address.
        /// </summary>
        internal MondayGraphQLClient(string apiKey, HttpClient httpClient) : base(httpClient)
        {
            _http.DefaultRequestHeaders.Add("Authorization", apiKey);
            _http.DefaultRequestHeaders.Add("API-Version", "2024-01");
            _http.BaseAddress = new System.Uri(@"https://api.monday.com/v2/");
        }
        #endregion
        /// <inheritdoc/>
        public override async Task<JObject> ExecuteQueryAsync(string query, object variables)
        {
            var jres = await _http.PostJsonForResultAs<MondayGraphQLResponse>("", new { query, variables }).ConfigureAwait(false);
            // Checked in order: a GraphQL errors array, then an error code with its data, then a
            // bare error message; Data is returned only when none is present.
            if (jres.Errors?.Length > 0)
            {
                throw new GraphQLException(jres.Errors);
            }
            else if (jres.ErrorCode != null)
            {
                throw new MondayGraphQLException(jres.ErrorCode, jres.ErrorMessage, jres.ErrorData);
            }
            else if (jres.ErrorMessage != null)
            {
                throw new GraphQLException(jres.ErrorMessage);
            }
            return jres.Data;
        }
        internal async Task<Item> CreateItemAsync(string boardId, string itemName, JObject columnValues, string[] columnIds)
        {
            // Column values are sent as a JSON-encoded string, not as a nested object.
            var res = await ExecuteQueryAsync(CreateItemMutation, new
            {
                boardId,
                itemName,
                columnValues = columnValues.ToString(),
                columnIds
            }).ConfigureAwait(false);
            return ((JToken)res["create_item"]).ToObject<Item>();
        }
        internal async Task<string> CreateSubItemAsync(string parentId, string name, JObject columnValues, bool autoFixColumnValueErrors)
        {
            try
            {
                var res = await ExecuteQueryAsync(CreateSubItemMutation, new
                {
                    parentId,
                    name,
                    columnValues = columnValues.ToString()
                });
                return (string)res.SelectToken("create_subitem.id");
            }
            catch (MondayGraphQLException e) when (autoFixColumnValueErrors && e.ErrorCode == "ColumnValueException")
            {
                // Each retry removes the rejected column from columnValues, which is the caller's
                // object, so it is changed for the caller as well. The recursion ends because
                // every pass removes one key, or rethrows when the reported column is not present.
                // For example, two bad columns lead to three calls in total.
                var colId = (string)e.ErrorData["column_id"];
                if (columnValues.ContainsKey(colId))
                {
                    Logger.Warning($@"Failed to create sub item due to bad value for '{colId}'. Removing column and retrying. Message: {e.Message}.");
                    columnValues.Remove(colId);
                    return await CreateSubItemAsync(parentId, name, columnValues, autoFixColumnValueErrors).ConfigureAwait(false);
                }
                else
                {
                    throw;
                }
            }
        }
        internal async Task CreateUpdateAsync(string itemId, string body, bool critical)
        {
            try
            {
                await ExecuteQueryAsync(CreateUpdateMutation, new
                {
                    itemId,
                    body
                });
            }
            catch (System.Exception e) when (!critical)
            {
                Logger.Warning($@"Ignoring failure to create update of item {itemId}: {e}");
            }
        }
        internal async Task<ItemsPage?> GetItemsPageAsync(string boardId, int limit, string[] columnIds, string? cursor = null)
        {
            var res = await ExecuteQueryAsync(BoardCacheQuery, new
            {
                boardIds = new string[] { boardId },
                limit,
                cursor,
                columnIds
            }).ConfigureAwait(false);
            // Returns null when the response has no boards, the board list is empty, or the board
            // has no items page. Callers pass the returned cursor back in to get the following
            // page.
            return res["boards"]?.ToObject<JObject[]>()?.FirstOrDefault()?["items_page"]?.ToObject<ItemsPage>();
        }
        internal async Task<string> GetAccountSlugAsync()
        {
            // Sends null variables because this query takes no parameters.
            var res = await ExecuteQueryAsync(@"query{account{slug}}", null).ConfigureAwait(false);
            return (string)(res?["account"]?["slug"]);
        }
        internal async Task<Board[]> ListAllBoardsAsync()
        {
            var boards = new List<Board>();
            var pageNum = 1;
            while (true)
            {
                var pageResult = await ExecuteQueryAsync(BoardsQuery, new { pageNum }).ConfigureAwait(false);
                var array = pageResult["boards"]?.ToObject<Board[]>() ?? System.Array.Empty<Board>();
                boards.AddRange(array);
                // Any page that does not hold exactly 25 boards ends the loop. For example, 60
                // boards take three requests (25, 25, 10), and exactly 50 take a third request
                // that returns an empty page.
                if (array.Length != 25)
                    break;
                pageNum++;
            }
            return boards.ToArray();
        }
        internal async Task<Board?> GetBoardAsync(string boardId)
        {
            // Returns null when no board with that id comes back.
            var res = (await ExecuteQueryAsync(BoardDefinitionQuery, new { boardIds = new string[] { boardId } }).ConfigureAwait(false))["boards"]?.ToObject<Board[]>() ?? System.Array.Empty<Board>();
            return res.FirstOrDefault();
        }
        internal async Task<Folder[]> ListFoldersAsync(string[] folderIds)
        {
            var folders = new List<Folder>();
            var pageNum = 1;
            while (true)
            {
                // The same folderIds filter is sent with every page; paging stops on the first
                // page that does not hold exactly 25 folders, as in ListAllBoardsAsync.
                var pageResult = await ExecuteQueryAsync(FoldersQuery, new { pageNum, folderIds }).ConfigureAwait(false);
                var array = pageResult["folders"]?.ToObject<Folder[]>() ?? System.Array.Empty<Folder>();
                folders.AddRange(array);
                if (array.Length != 25)
                    break;
                pageNum++;
            }
            return folders.ToArray();
        }
    }
}
