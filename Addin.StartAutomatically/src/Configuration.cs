/*
 * Holds the single automatic-start flag and converts it to and from compact JSON, and Load turns
 * the string Save produces back into a Configuration.
 */
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;

namespace Addin.StartAutomatically
{
      [System.Serializable]
     public class Configuration
    {
         public bool StartAutomatically { get; set; }

        public string Save()
        {
            return this.SerializeToJson(Formatting.None);
        }

        public static Configuration Load(string str)
        {
            return str.DeserializeFromJson<Configuration>();
        }
    }
}
