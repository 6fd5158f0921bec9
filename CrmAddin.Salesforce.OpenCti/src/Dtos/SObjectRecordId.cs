/*
 * Holds a record id and contact type, read from and written to compact single-line JSON.
 */
using System;
using Newtonsoft.Json;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    public class SObjectRecordId
    {
        public string? Id { get; set; }
        public string? ContactType { get; set; }

        /// <summary>
        /// Returns false with id null for null or empty input, for any exception while
        /// deserializing (which is logged), or when the JSON yields null, as the literal null does.
        /// </summary>
        internal static bool TryParse(string json, out SObjectRecordId? id)
        {
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    id = null;
                }
                else
                {
                    id = JsonConvert.DeserializeObject<SObjectRecordId>(json);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                id = null;
            }
            return id != null;
        }

        internal string SerializeToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }
}
