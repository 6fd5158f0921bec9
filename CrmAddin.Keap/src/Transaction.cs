/*
 * Describes one transaction as JSON with snake_case keys, so ContactId maps to contact_id and
 * TransactionDate to transaction_date.
 */
namespace CrmAddin.Keap.Api
{
   using System;

   using Newtonsoft.Json;
   using Newtonsoft.Json.Serialization;

   /// <summary>
   /// Null properties are omitted when serializing, so an unset Errors, Status or Type never
   /// appears in the output.
   /// </summary>
   [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore,
        NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
   public class Transaction
   {
      public long Id { get; set; }

      public double Amount { get; set; }

      public long ContactId { get; set; }

      public string Currency { get; set; }

      public string Errors { get; set; }
      public string Status { get; set; }
      public string Type { get; set; }

      public DateTime TransactionDate { get; set; }
   }
}
