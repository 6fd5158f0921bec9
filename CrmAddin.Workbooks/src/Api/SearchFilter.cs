/*
 * Holds one search condition and turns it into a three-element JSON array: field, filter type,
 * then criteria.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Workbooks.Api
{
    public class SearchFilter
    {
        public string Field { get; set; }
        public string FilterType { get; set; }
        public object Criteria { get; set; }

        public JArray ToJArray()
        {
            return new JArray(this.Field, this.FilterType, this.Criteria);
        }
    }
}
