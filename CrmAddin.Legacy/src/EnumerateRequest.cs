/*
 * Declares a serializable subtype of Request that adds no fields or behavior of its own.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class EnumerateRequest : Request
    {
        public EnumerateRequest()
        {
        }
    }
}
