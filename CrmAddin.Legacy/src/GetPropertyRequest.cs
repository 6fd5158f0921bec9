/*
 * Serializable Request subtype naming one property as a string.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class GetPropertyRequest : Request
    {
        public string Property { get; set; }
    }
}
