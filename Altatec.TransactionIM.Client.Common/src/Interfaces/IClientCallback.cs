/*
 * Client-side callback contract that receives Notification objects and exposes a settable stream.
 */
using Altatec.TransactionIM.Client.Common.Broadcast;
using System.IO;

namespace Altatec.TransactionIM.Client.Common.Interfaces
{
    public interface IClientCallback
    {
        void OnNotify(Notification notification);

        Stream ClientStream { get; set; }
    }
}
