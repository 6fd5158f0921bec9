/*
 * Holds paging and ordering settings that serialize into a get request's params. Paging is always
 * present. An ordering is added only for a non-empty field name and is always ascending.
 */
using Newtonsoft.Json;

namespace CrmAddin.Gripp.Api {
   public class Options {
      [JsonProperty("paging")]
      public Paging Paging { get; }

      [JsonProperty("orderings", NullValueHandling = NullValueHandling.Ignore)]
      public Ordering[] Orderings { get; }

      public Options(int firstResult, int maxResults, string orderBy) {
         Paging = new Paging(firstResult, maxResults);
         // A null or empty orderBy leaves Orderings null, and the "orderings" key is then left out
         // of the JSON.
         if (!string.IsNullOrEmpty(orderBy)) {
            Orderings = new Ordering[] { new Ordering(orderBy, "asc") };
         }
      }
   }

   public class Ordering {
      [JsonProperty("field")]
      public string Field { get; }

      [JsonProperty("direction")]
      public string Direction { get; }

      public Ordering(string field, string direction) {
         Field = field;
         Direction = direction;
      }
   }

   public class Paging {
      [JsonProperty("firstresult")]
      public int FirstResult { get; set; }

      [JsonProperty("maxresults")]
      public int MaxResults { get; }

      public Paging(int firstResult, int maxResults) {
         FirstResult = firstResult;
         MaxResults = maxResults;
      }
   }
}
