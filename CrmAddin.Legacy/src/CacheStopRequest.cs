/*
 * Carries no data: a serializable Request subtype identified solely by its type.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class CacheStopRequest : Request
    { }
}
