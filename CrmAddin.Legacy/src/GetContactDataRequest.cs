/*
 * Serializable Request subtype carrying one identifier string in Id.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class GetContactDataRequest : Request
    {
        public string Id { get; set; }
    }
}
