/*
 * Carries a payload of any type together with the call it relates to, for handlers that react to a
 * contact change.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Domain.Models;

    public class ChangeContactEventArgs : System.EventArgs
    {
        public object Payload { get; }

        public ICallSourceModel Call { get; }

        public ChangeContactEventArgs(object payload, ICallSourceModel call)
        {
            Payload = payload;
            Call = call;
        }
    }
}
