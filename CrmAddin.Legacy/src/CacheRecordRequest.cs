/*
 * Serializable Request subtype with no fields; the type itself is the message.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class CacheRecordRequest : Request
    { }
}
