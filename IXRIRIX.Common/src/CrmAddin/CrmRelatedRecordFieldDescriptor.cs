namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// It describes an mapping between a property and how this property should
    /// be displayed when we build the SearchWindow of the embedded browsers.
    /// </summary>
    public class CrmRelatedRecordFieldDescriptor
    {
        /// <summary>
        /// Property names the source member, DisplayName is shown in the search window and
        /// WellKnownName tells the browser which standard column it fills.
        /// </summary>
        public CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName wellKnownName,
        string displayName,
        string property)
        {
            this.Property = property;
            this.DisplayName = displayName;
            this.WellKnownName = wellKnownName;
        }

        

        public string Property { get; }

        public string DisplayName { get; }
        
        public RelatedFieldWellKnownName WellKnownName { get; }
    }
}
