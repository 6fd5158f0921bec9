/*
 * JSON-mapped note record: date, subject and text, plus the Id, Account, Contact and User strings.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    /// <summary>
    /// Null strings are left out when serializing, while Date is not nullable and so is always
    /// written.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CommNote
    {
        public string Id { get; set; }
        public string Account { get; set; }
        public string Contact { get; set; }
        public DateTime Date { get; set; }
        public string Notes { get; set; }
        public string Subject { get; set; }
        public string User { get; set; }
    }
}
