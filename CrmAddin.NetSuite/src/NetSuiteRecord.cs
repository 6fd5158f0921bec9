using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.NetSuite
{
    internal class NetSuiteRecord
    {
        internal NetSuiteRecord(NetSuiteEntity entity, string id, IEnumerable<AddressBookField> fields)
        {
            Entity = entity;
            Id = id;
            Fields = fields.ToArray();
        }

        internal NetSuiteEntity Entity { get; }

        internal string Id { get; }

        internal AddressBookField[] Fields { get; }
    }
}
