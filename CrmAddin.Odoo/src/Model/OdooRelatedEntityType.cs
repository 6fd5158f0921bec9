/*
 * Searches Odoo for rows related to an address-book entry: each subclass supplies the filter
 * criteria, and SearchAsync adds an active flag for leads, fetches one page of rows typed as T,
 * and converts each into a related-data record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Odoo.JsonRpc;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Trace;

namespace CrmAddin.Odoo.Model
{
    internal abstract class OdooRelatedEntityType<T> : CrmRelatedEntityType where T :CrmRelatedEntity
    {
        /// <summary>
        /// model and recId come from the related record's type id and parsed id; with no related
        /// record, model is null and the id string ":0" is parsed instead.
        /// </summary>
        internal abstract Criterion[] GetCriteria(bool activeOnly, DateTime from, DateTime to, string emailAddress, string model, long recId);

        public override async Task<RelatedDataRecord[]> SearchAsync(ICrmAddin addin, IXRIRIX.Common.Core.RelatedSearchParameters search, AddressBookRecord relatedRecord)
        {
            var odooAddin = addin as OdooAddin;
            var criterions = GetCriteria(odooAddin.Settings.ActiveOnly, search.StartDate, search.EndDate, search.EmailAddress,
                relatedRecord?.Type?.Id ?? null,
                OdooAddin.ParseId(relatedRecord?.Id ?? ":0").Item2);

            // Only the crm.lead resource gets this extra active = true comparison, appended after
            // the subclass criteria.
            if (odooAddin.Settings.ActiveOnly && ApiResource == "crm.lead")
                criterions = criterions.Concat(new[] { new Comparison("active", "=", true) }).ToArray();

            // Requests every field in AllFieldNames for the page given by Offset and Count,
            // ordered by id.
            var records = await odooAddin.Client.SearchAndReadAsync<T>(ApiResource, criterions, AllFieldNames, search.Offset, search.Count, "id").ConfigureAwait(false);
            return records.Select(e => e.GetRelatedDataRecord(GetRelatedDataRecordType(addin))).ToArray();
        }
    }
}
