/*
 * Empty serializable Request subtype, told apart from other requests only by type.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class CacheStartRequest : Request
    { }
}
