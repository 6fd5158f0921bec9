/*
 * Serializable Request subtype carrying only a record id string.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class GetActionsRequest : Request
    {
        public string RecordId { get; set; }
    }
}
