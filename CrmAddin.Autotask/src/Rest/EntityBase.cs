using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// A base entity.
    /// </summary>
    public abstract class EntityBase: IEntity
    {
        /// <summary>
        /// The fields that should be queried.
        /// </summary>
        public static IEnumerable<string> Fields => new[] { "Id" };

        /// <summary>
        /// The entity ID.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Each entity supplies its address-book mapping. An entity with nothing to show returns an
        /// empty sequence.
        /// </summary>
        internal abstract IEnumerable<AddressBookField> AddressBookFields { get; }
    }
}
