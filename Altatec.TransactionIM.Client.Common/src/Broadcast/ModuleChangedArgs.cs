/*
 * Broadcast payload whose only addition is a module name string.
 */
using System;


namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    [Serializable]
    public class ModuleChangedArgs : BroadcastArgs
    {
        public string ModuleName { get; set; }
    }
}
