/*
 * Abstract serializable base for the request types; it holds no state itself.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public abstract class Request
    {
        protected Request()
        { }
    }
}
