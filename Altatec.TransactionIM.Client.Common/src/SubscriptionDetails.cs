/*
 * Per-subscriber user details, system state and requested subscription items; the items collection
 * starts empty rather than null.
 */
using System;
using System.Collections.ObjectModel;

namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public class SubscriptionDetails
    {
        public UserDetails UserDetails { get; set; }

        public SystemState SystemState { get; set; }

        public Collection<SubscriptionItem> SubscriptionItems = new Collection<SubscriptionItem>();
    }
}
