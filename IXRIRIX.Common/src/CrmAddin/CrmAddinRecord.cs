/*
 * Base type for records an addin returns, identified by the owning addin and an id, plus a
 * cloneable summary holding a display name and telephone.
 */
#region Using Directives

using System;

#endregion

namespace IXRIRIX.Common.CrmAddin
{
    public abstract class AddinRecord
    {
        protected AddinRecord(ICrmAddin crmAddin, string id)
        {
            CrmAddin = crmAddin;
            Id = id;
        }

        public ICrmAddin CrmAddin { get; }
        public string Id { get; }

        /// <summary>
        /// Falls back to the bare id as the record's text.
        /// </summary>
        public override string ToString() => Id;

    }

    public class AddinRecordInfo : ICloneable
    {
        public AddinRecordInfo()
        { }

        public string DisplayName { get; set; }

        public string Tel { get; set; }

        /// <summary>
        /// A shallow copy of both string properties, which is enough since strings can't be changed
        /// in place.
        /// </summary>
        public object Clone() => MemberwiseClone();

        public class AddressBookRecordInfo
        {
            public string ContactName { get; set; }

            public string CompanyName { get; set; }

            public string[] Telephones { get; set; }

            public Localization.Address[] Addresses { get; set; }

            public string[] EmailAddresses { get; set; }

            public string Website { get; set; }
        }

    }
}
