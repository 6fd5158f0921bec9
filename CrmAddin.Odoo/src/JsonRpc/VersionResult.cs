/*
 * Holds a server's version reply; ServerVersionInfo keeps its entries as plain objects, so values
 * of any JSON type can be read.
 */
using System.Collections.Generic;

namespace CrmAddin.Odoo.JsonRpc
{
    public class VersionResult
    {
        public string ServerVersion { get; set; }
        // ReSharper disable once CollectionNeverUpdated.Global
        public IReadOnlyList<object> ServerVersionInfo { get; set; }
        public string ServerSerie { get; set; }
        public int ProtocolVersion { get; set; }
    }
}
