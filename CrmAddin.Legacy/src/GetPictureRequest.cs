/*
 * Serializable Request subtype naming a picture; State defaults to empty, not null.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class GetPictureRequest : Request
    {
        public string Picture { get; set; }
        public string State { get; set; } = "";
    }
}
