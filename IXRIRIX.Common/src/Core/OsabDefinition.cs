/*
 * Describes a loadable definition: Id and TypeToLoad are fixed by the constructor, while name and
 * configuration stay settable.
 */
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Core
{
    public class OsabDefinition
    {
        public OsabDefinition(string id, string typeToLoad)
        {
            Id = id;
            TypeToLoad = typeToLoad;
        }

        public string Id { get; }
        public string TypeToLoad { get; }

        public string CrmConfigurationJson { get; set; }
        public string Name { get; set; }
        public ConfigurationBlob.CrmAddinBlob CommonConfig { get; set; }
        public bool ForceUseCommonConfig { get; set; }

        public override string ToString()
        {
            return $"Id: {Id}, TypeToLoad: {TypeToLoad}, Name: {Name}, JsonConfig: {CrmConfigurationJson}";
        }

        /// <summary>
        /// Hashes the ToString text, so only Id, TypeToLoad, Name and the JSON config affect it;
        /// CommonConfig and ForceUseCommonConfig don't.
        /// </summary>
        public string CalcHash()
        {
            return HashUtils.Sha256String(ToString());
        }
    }
}
