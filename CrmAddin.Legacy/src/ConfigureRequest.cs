/*
 * Serializable Request subtype carrying one configuration string in Config.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class ConfigureRequest : Request
    {
        public string Config { get; set; }
    }
}
