/*
 * Serializable Request subtype with no data, identified purely by its type.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class QuitRequest : Request
    { }
}
