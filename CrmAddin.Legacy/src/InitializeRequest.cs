/*
 * Serializable Request subtype carrying a configuration string, shaped like ConfigureRequest.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class InitializeRequest : Request
    {
        public string Config { get; set; }
    }
}
