/*
 * Pairs one addin with the address book records its search returned, or with the exception that
 * stopped it. JSON gets only the addin's id and name and the exception's full ToString text, not
 * the objects themselves.
 */
using Newtonsoft.Json;
using System;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmAddinSearchResultModel
    {
        [JsonIgnore]
        public CrmAddinModel Addin { get; }

        [JsonProperty]
        public string AddinId => Addin.AddinId;

        [JsonProperty]
        public string AddinName => Addin.Name;

        public CrmAddressBookRecordModel[] Records { get; }

        [JsonIgnore]
        public Exception Exception { get; }

        [JsonProperty]
        private string ExceptionText => Exception?.ToString();

        public CrmAddinSearchResultModel(CrmAddinModel addin, CrmAddressBookRecordModel[] records, Exception exception = null)
        {
            Addin = addin;
            Records = records;
            Exception = exception;
        }

        [JsonConstructor]
        CrmAddinSearchResultModel()
        { }
    }
}
