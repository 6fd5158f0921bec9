/*
 * Broadcast payload adding whether the session is locked.
 */
using System;

namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    [Serializable]
    public class SessionStatusChangedArgs : BroadcastArgs
    {
        public bool IsSessionLocked { get; set; }
    }
}
