/*
 * Serializable Request subtype carrying one filter string.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class SearchRequest : Request
    {
        public string Filter { get; set; }
    }
}
