/*
 * Empty serializable Request subtype whose type alone is the message.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class UnloadRequest : Request
    { }
}
