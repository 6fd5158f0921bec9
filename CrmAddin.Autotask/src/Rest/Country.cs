using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// Autotask country entity.
    /// </summary>
    public class Country: EntityBase
    {
        #region static

        /// <summary>
        /// The fields that should be queried.
        /// </summary>
        public static new IEnumerable<string> Fields => EntityBase.Fields.Concat(new [] { "Id", "DisplayName", "IsDefaultCountry" });
        #endregion

        #region address book
        /// <summary>
        /// Countries are lookup data only, so they add no address-book fields.
        /// </summary>
        internal override IEnumerable<AddressBookField> AddressBookFields => Enumerable.Empty<AddressBookField>();
        #endregion

        #region display columns
        /// <summary>
        /// Display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Is this the default option?
        /// </summary>
        public bool IsDefaultCountry { get; set; }
#endregion
    }
}
