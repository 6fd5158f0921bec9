/*
 * Sends Rezi API requests through BaseJsonApiClient using relative paths and returns the parsed
 * JSON or typed results. Each method builds its own path, query string or body. Query strings come
 * from HttpUtility.ParseQueryString(""), whose ToString URL-encodes the values. Error responses
 * that reach TryGetApiSpecificException are turned into ReziApiException carrying the fields from
 * the response body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Rezi.Api;

/// <summary>
/// Client for accessing the Rezi API
/// </summary>
class ReziApiClient : BaseJsonApiClient
{
    public ReziApiClient(HttpClient httpClient)
        : base(httpClient)
    {
    }

    /// <summary>
    /// Returns the raw JSON for one person, which PersonRecordType converts into an address book
    /// record.
    /// </summary>
    internal async Task<Newtonsoft.Json.Linq.JObject> GetPersonAsync(string personId)
    {
        return await GetAsync<Newtonsoft.Json.Linq.JObject>($"people/{personId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Always returns true, so every HttpResponseException passed here becomes a ReziApiException
    /// with the original exception as its inner one. A body that is not JSON makes JObject.Parse
    /// throw from here. Missing fields become null, including ValidationErrors.
    /// </summary>
    protected override bool TryGetApiSpecificException(HttpResponseException hrx, out System.Exception apiException)
    {
        Newtonsoft.Json.Linq.JObject responseMessageBodyObject = Newtonsoft.Json.Linq.JObject.Parse(hrx.Content);
        apiException = new ReziApiException(
            message: (string)responseMessageBodyObject["Message"],
            errorRef: (string)responseMessageBodyObject["ErrorReference"],
            details: (string)responseMessageBodyObject["Details"],
            errorType: (string)responseMessageBodyObject["ErrorType"],
            validationErrors: responseMessageBodyObject["ValidationErrors"]?.ToObject<string[]>(),
            innerException: hrx);
        return true;
    }

    /// <summary>
    /// Paging is 1-based, as used by PersonRecordType.SearchAsync. Deleted and archived people are
    /// always excluded.
    /// </summary>
    internal async Task<Newtonsoft.Json.Linq.JObject> GlobalSearchPeopleAsync(string term, int pageSize, int pageNumber)
    {
        var queryString = System.Web.HttpUtility.ParseQueryString("");
        queryString["Term"] = term;
        queryString["PageSize"] = pageSize.ToString();
        queryString["PageNumber"] = pageNumber.ToString();
        queryString["ExcludeDeleted"] = "true";
        queryString["ExcludeArchived"] = "true";

        return await GetAsync<Newtonsoft.Json.Linq.JObject>($"globalsearch/people?{queryString}").ConfigureAwait(false);
    }

    /// <summary>
    /// Same query as the people search, sent to the groups endpoint.
    /// </summary>
    internal async Task<Newtonsoft.Json.Linq.JObject> GlobalSearchGroupsAsync(string term, int pageSize, int pageNumber)
    {
        var queryString = System.Web.HttpUtility.ParseQueryString("");
        queryString["Term"] = term;
        queryString["PageSize"] = pageSize.ToString();
        queryString["PageNumber"] = pageNumber.ToString();
        queryString["ExcludeDeleted"] = "true";
        queryString["ExcludeArchived"] = "true";

        return await GetAsync<Newtonsoft.Json.Linq.JObject>($"globalsearch/groups?{queryString}").ConfigureAwait(false);
    }

    /// <summary>
    /// The JSON property names in the body come from the parameter names, for example groupId and
    /// negotiatorIds. No response body is read.
    /// </summary>
    internal async Task RecordContactAsync(long groupId, long personId, Types.SystemEnum contactContext, Types.SystemEnum methodOfContact, Types.SystemEnum ownerContactSubject, string additionalInfo, long[] negotiatorIds)
    {
        await PostAsync("group/recordcontact", new
        {
            groupId,
            personId,
            contactContext,
            methodOfContact,
            ownerContactSubject,
            additionalInfo,
            negotiatorIds
        });
    }

    /// <summary>
    /// Creates a group of type Individual that holds one member, the given person, linked by the
    /// relationshipType system name.
    /// </summary>
    internal async Task<Newtonsoft.Json.Linq.JObject> AddGroupAsync(string newGroupName, Newtonsoft.Json.Linq.JObject personToAddToGroup, string relationshipType)
    {
        var request = new Newtonsoft.Json.Linq.JObject
        {
            new Newtonsoft.Json.Linq.JProperty("Name", newGroupName),
            new Newtonsoft.Json.Linq.JProperty("Members", new Newtonsoft.Json.Linq.JArray(
                new Newtonsoft.Json.Linq.JObject
                {
                    new Newtonsoft.Json.Linq.JProperty("Person", personToAddToGroup),
                    new Newtonsoft.Json.Linq.JProperty("RelationshipType", new Newtonsoft.Json.Linq.JObject
                    {
                        new Newtonsoft.Json.Linq.JProperty("SystemName", relationshipType)
                    })
                })),
            new Newtonsoft.Json.Linq.JProperty("GroupType", new Newtonsoft.Json.Linq.JObject
            {
                new Newtonsoft.Json.Linq.JProperty("SystemName", "Individual")
            }),
        };
        return await PostAsync<Newtonsoft.Json.Linq.JObject>("group/addgroup", request).ConfigureAwait(false);
    }

    /// <summary>
    /// Sent as a PUT. The relationship is always GroupMember.
    /// </summary>
    internal async Task<Newtonsoft.Json.Linq.JObject> AddGroupMemberToGroupAsync(long groupId, Newtonsoft.Json.Linq.JObject personToAddToGroup)
    {
        var request = new Newtonsoft.Json.Linq.JObject
        {
            new Newtonsoft.Json.Linq.JProperty("Person", personToAddToGroup),
            new Newtonsoft.Json.Linq.JProperty("RelationshipType", new Newtonsoft.Json.Linq.JObject
            {
                new Newtonsoft.Json.Linq.JProperty("SystemName", "GroupMember")
            })
        };
        return await Send<Newtonsoft.Json.Linq.JObject>(HttpMethod.Put, $"group/{groupId}/addgroupmember", request).ConfigureAwait(false);
    }

    /// <summary>
    /// POSTs a filter that hides archived and deleted entries. Paging goes in the query string with
    /// lowercase pageSize and pageNumber keys, unlike the search methods.
    /// </summary>
    internal async Task<Newtonsoft.Json.Linq.JObject> ListGroupInterestsAsync(int page, int pageSize)
    {
        var contact = new Newtonsoft.Json.Linq.JObject
        {
            new Newtonsoft.Json.Linq.JProperty("Archived", false),
            new Newtonsoft.Json.Linq.JProperty("ShowDeleted", false)
        };
        var queryString = System.Web.HttpUtility.ParseQueryString("");
        queryString["pageSize"] = pageSize.ToString();
        queryString["pageNumber"] = page.ToString();
        return await PostAsync<Newtonsoft.Json.Linq.JObject>($"list/groupinterests?{queryString}", contact).ConfigureAwait(false);
    }

    internal async Task<Newtonsoft.Json.Linq.JObject> ListPeopleByGroupId(long id)
    {
        return await GetAsync<Newtonsoft.Json.Linq.JObject>($"people/group/{id}").ConfigureAwait(false);
    }

    /// <summary>
    /// The systemName filter is added only when it is non-empty; otherwise all values of typeName
    /// are requested.
    /// </summary>
    internal async Task<Types.SystemEnum[]> ListEnumAsync(string typeName, string systemName = null)
    {
        var queryString = System.Web.HttpUtility.ParseQueryString("");
        queryString["typeName"] = typeName;
        if (!string.IsNullOrEmpty(systemName))
        {
            queryString["systemName"] = systemName;
        }
        return await GetAsync<Types.SystemEnum[]>($"enum?{queryString}").ConfigureAwait(false);
    }
}
