/*
 * Data shape for one entry of the subscriptions response read by EleadApiClient; status and dates
 * are kept as raw strings.
 */
using System;

namespace CrmAddin.Elead
{
   class EleadSubscription
   {
      public string SubscriptionId { get; set; }
      public string OrgId { get; set; }
      public string OrgName { get; set; }
      public string Status { get; set; }
      public string ActivationDate { get; set; }
      public string Environment { get; set; }
      public string DeactivationDate { get; set; }
   }
}
