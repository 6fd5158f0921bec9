namespace IXRIRIX.Common.CrmAddin {

    /// <summary>
    /// A record shown alongside an address-book record, such as an activity.
    /// </summary>
    public abstract class CrmRelatedEntity {

        /// <summary>
        /// Return the instance as a RelatedDataRecord 
        /// </summary>
        public abstract RelatedDataRecord GetRelatedDataRecord(RelatedDataRecordType rdrt);
    }
}
