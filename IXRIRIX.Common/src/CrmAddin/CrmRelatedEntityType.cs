/*
 * Base for a kind of related record, such as an activity, that names its API resource and searches
 * the records linked to an address book record. Its record type is built on first request and
 * cached.
 */
namespace IXRIRIX.Common.CrmAddin {
    using System.Threading.Tasks;

    public abstract class CrmRelatedEntityType
    {
        public abstract string SingularName { get; }
        public virtual string PluralName { get => this.SingularName + "s"; }
        public abstract string ApiResource { get; }

        public abstract string[] AllFieldNames { get; }

        /// <summary>
        /// It returns Activity as the default value
        /// </summary>
        public virtual RelatedDataKind Kind => RelatedDataKind.Activity;
        public virtual bool SupportsShowRecord => true;
        public virtual bool SupportsShowRecordInEditMode => false;

        private RelatedDataRecordType _rdrt;
        /// <summary>
        /// The type is built on the first call and reused after that, so the addin passed on later
        /// calls is ignored. ApiResource, SingularName and Kind are read only once.
        /// </summary>
        public virtual RelatedDataRecordType GetRelatedDataRecordType(ICrmAddin addin) {
            if (this._rdrt == null) {
                this._rdrt = new RelatedDataRecordType(addin, this.ApiResource, this.SingularName, this.Kind);
            }

            return this._rdrt;
        }

        public abstract Task<RelatedDataRecord[]> SearchAsync(
            ICrmAddin addin,
            Core.RelatedSearchParameters search,
            AddressBookRecord relatedRecord);
    }
}
