/*
 * Serializable Request subtype holding a record id, an action name and variables as XML text.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class DoActionRequest : Request
    {
        public string RecordId { get; set; }
        public string Action { get; set; }
        public string VarsXml { get; set; }
    }
}
