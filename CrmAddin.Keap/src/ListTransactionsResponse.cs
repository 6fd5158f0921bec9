/*
 * Carries the reply to a transaction listing, adding its transaction items to the members
 * inherited from ListResponse.
 */
namespace CrmAddin.Keap.Api
{
   using System.Collections.Generic;

   using Newtonsoft.Json;
   using Newtonsoft.Json.Serialization;

   [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore,
        NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
   public class ListTransactionsResponse : ListResponse
   {
      /// <summary>
      /// Read from and written to the JSON key transactions by the snake_case naming.
      /// </summary>
      public IReadOnlyList<Transaction> Transactions { get; set; }
   }
}
