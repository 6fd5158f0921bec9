/*
 * Defines one small subclass of VtigerRelatedDataType for each Vtiger module that can be listed as
 * related data. Each subclass fixes the module's field layout, the two strings it passes to the
 * base constructor and, for two modules, the Activity kind. Each subclass fills the protected
 * Fields array with descriptors that pair a well-known role (Id, Icon, Title, Description or
 * DateTime) with two strings. The layouts share one order: Id and Icon first, then Title and
 * Description where the module has them, then DateTime. Only the PBX type overrides GetFieldValue,
 * and every other value comes from the base implementation.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    class VtigerProductsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Products take Title from "productname" and DateTime from "createdtime", which is the
        /// date key most types here use.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "productname"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        /// <summary>
        /// Both strings are the same, and no kind is given, so the base constructor's default kind
        /// applies, as it does for every type here except Calendar and PBXManager.
        /// </summary>
        internal VtigerProductsRecordType(VtigerAddin addin) : base(addin, "Products", "Products") { }

        /// <summary>
        /// Every type in this file returns true here.
        /// </summary>
        public override bool SupportsShow => true;
    }


    class VtigerCalendarRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Unlike the other types, Calendar dates its entries by "date_start" rather than
        /// "createdtime", so activities are placed by when they start, not by when they were
        /// created.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "date_start") };

        /// <summary>
        /// This is one of only two types that pass RelatedDataKind.Activity. Its second string,
        /// "Activity History", differs from the module name "Calendar".
        /// </summary>
        internal VtigerCalendarRecordType(VtigerAddin addin) : base(addin, "Calendar", "Activity History", RelatedDataKind.Activity) { }

        public override bool SupportsShow => true;
    }

    class VtigerDocumentsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// For Documents, Title reads "notes_title", and the Description role is labelled "Content"
        /// and reads "notecontent" rather than "description".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "notes_title"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Content", "notecontent"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerDocumentsRecordType(VtigerAddin addin) : base(addin, "Documents", "Documents") { }

        public override bool SupportsShow => true;
    }

    class VtigerCampaignsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Campaigns take Title from "campaignname"; the rest of the layout matches Products.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "campaignname"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerCampaignsRecordType(VtigerAddin addin) : base(addin, "Campaigns", "Campaigns") { }

        public override bool SupportsShow => true;
    }

    class VtigerInvoiceRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Invoice has the same keys as Calendar except the date, which uses "createdtime" instead
        /// of "date_start".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerInvoiceRecordType(VtigerAddin addin) : base(addin, "Invoice", "Invoice") { }

        public override bool SupportsShow => true;
    }

    class VtigerServiceContractsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// ServiceContracts has no Description descriptor, so only four roles are listed.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        /// <summary>
        /// The second string contains a space ("Service Contracts"), while the module name does
        /// not.
        /// </summary>
        internal VtigerServiceContractsRecordType(VtigerAddin addin) : base(addin, "ServiceContracts", "Service Contracts") { }

        public override bool SupportsShow => true;
    }

    class VtigerServicesRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// For Services, the Title role is labelled "Service Name" and reads "servicename".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Service Name", "servicename"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerServicesRecordType(VtigerAddin addin) : base(addin, "Services", "Services") { }

        public override bool SupportsShow => true;
    }

    class VtigerPbxManagerRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Only Id, Icon and DateTime are listed here; there is no Title or Description descriptor,
        /// because the title is built in GetFieldValue below.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        /// <summary>
        /// Handles the Title role itself and passes every other role to the base implementation
        /// unchanged.
        /// </summary>
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, Newtonsoft.Json.Linq.JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
            {
                // A key missing from the JSON makes the JObject indexer return null, which
                // interpolation renders as empty. For example,
                // {"direction":"inbound","totalduration":"42","callstatus":"completed"} with no
                // "starttime" gives "Call @  Direction: inbound Duration: 42 Status: completed".
                return $"Call @ {json["starttime"]} Direction: {json["direction"]} Duration: {json["totalduration"]} Status: {json["callstatus"]}";
            }
            return base.GetFieldValue(descriptor, json);
        }

        /// <summary>
        /// Like Calendar, PBXManager calls are passed as RelatedDataKind.Activity.
        /// </summary>
        internal VtigerPbxManagerRecordType(VtigerAddin addin) : base(addin, "PBXManager", "PBXManager", RelatedDataKind.Activity) { }

        public override bool SupportsShow => true;
    }

    class VtigerProjectRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Project takes Title from "projectname" and otherwise follows the common five-role
        /// layout.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Project Name", "projectname"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        /// <summary>
        /// The module name "Project" is singular, while the second string "Projects" is plural.
        /// </summary>
        internal VtigerProjectRecordType(VtigerAddin addin) : base(addin, "Project", "Projects") { }

        public override bool SupportsShow => true;
    }

    class VtigerCommentsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Only this type overrides ModuleLabel, setting it to "ModComments", the same string it
        /// passes as the first constructor argument.
        /// </summary>
        public override string ModuleLabel { get; } = "ModComments";
        /// <summary>
        /// Comments have no Description role, and Title reads the comment text from
        /// "commentcontent".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Comment", "commentcontent"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerCommentsRecordType(VtigerAddin addin) : base(addin, "ModComments", "Comments") { }

        public override bool SupportsShow => true;
    }

    class VtigerAssetsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// For Assets, the Title role is labelled "Product" and reads the "product" key, not a name
        /// field.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Product", "product"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerAssetsRecordType(VtigerAddin addin) : base(addin, "Assets", "Assets") { }

        public override bool SupportsShow => true;
    }

    class VtigerVendorsRecordType : VtigerRelatedDataType
    {
        /// <summary>
        /// Vendors take Title from "vendorname" and otherwise match the common layout.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[] { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Vendor Name", "vendorname"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime") };

        internal VtigerVendorsRecordType(VtigerAddin addin) : base(addin, "Vendors", "Vendors") { }

        public override bool SupportsShow => true;
    }
}
