/*
 * One page of raw JSON records together with its paging metadata.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Freshsales.Api
{
    internal class PageResult
    {
        internal JObject[] Records { get; set; }
        internal PageInfo Meta { get; set; }
    }
}
