/*
 * Serializable Request subtype naming an assembly and a type, both as strings.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class CreateRequest : Request
    {
        public string AssemblyName { get; set; }
        public string TypeName { get; set; }
    }
}
