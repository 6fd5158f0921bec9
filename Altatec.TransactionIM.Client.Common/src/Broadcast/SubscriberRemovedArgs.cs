/*
 * Broadcast payload adding a free-text reason for the subscriber's removal.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    [Serializable]
    public class SubscriberRemovedArgs : BroadcastArgs
    {
        public string Reason { get; set; }
    }
}
