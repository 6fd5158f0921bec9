/*
 * Describes three kinds of address-book record (applicant, company contact, company) on a shared
 * base class, plus a comment record. Each kind names the API path segment its data comes from and
 * maps JSON property names to address-book field descriptors both ways. It also lists the
 * descriptors a record must have. The shared base adds dynamic phone, email and address fields,
 * chosen by two rule sets: one while the addin is in cached mode, the other otherwise. It also
 * turns an image value holding an attachment id into downloaded bytes.
 */
using System;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Itris.Api
{
    /// <summary>
    /// Applicant kind: a person record whose only required field is the first name.
    /// </summary>
    internal class ApplicantRecordType : ItrisRecordType
    {
        /// <summary>
        /// ItrisCursor uses this segment to build its request paths, here "applicant/lastmodified"
        /// for changed records and "applicant/{id}/attachments" for each record's attachments.
        /// </summary>
        public override string EntityApiEndPoint => "applicant";

        internal static string SingularName => "Applicant";
        /// <summary>
        /// Evaluates to "Applicants".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Read direction from JSON to descriptor. "profilePicture" is not in the listed JSON as
        /// fetched; ItrisCursor writes an attachment id into it before the record is built.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new System.Collections.Generic.Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor>
        {
            {"title", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Title},
            {"firstName", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName},
            {"middleName", AddressBookFieldDescriptorMiddleName},
            {"lastName", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.LastName},
            {"profilePicture", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Picture }
        };

        /// <summary>
        /// Write direction. Unlike the read map it has no entry for the picture, so the two maps
        /// are not mirror images.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new System.Collections.Generic.Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string>
        {
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Title, "title"},
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName, "firstName"},
            {AddressBookFieldDescriptorMiddleName, "middleName"},
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.LastName, "lastName"}
        };

        /// <summary>
        /// A record of this kind must carry a FirstName field.
        /// </summary>
        protected override IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] {
            IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName
        };

        /// <summary>
        /// The id and display name are both "Applicant", and creation is allowed. With the base
        /// IdFormat, record ids look like "Applicant/42".
        /// </summary>
        public ApplicantRecordType(ItrisAddin addin) : base(addin, "Applicant", "Applicant", true)
        {
        }

        public override System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<IXRIRIX.Common.CrmAddin.AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A copy of the Street descriptor under the name "Street 2".
        /// </summary>
        internal static readonly IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor Street2 = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
    }

    /// <summary>
    /// A plain addin record rather than a record type. Its base id is "Comment/" followed by the
    /// comment id, so id "17" gives "Comment/17", the same shape that IdFormat gives the record
    /// types.
    /// </summary>
    internal class CommentRecordType : IXRIRIX.Common.CrmAddin.AddinRecord
    {
        internal string CommentId { get; }

        /// <summary>
        /// The raw comment id is kept separately so callers need not strip the "Comment/" prefix.
        /// </summary>
        public CommentRecordType(IXRIRIX.Common.CrmAddin.ICrmAddin crmAddin, string commentId) : base(crmAddin, "Comment/" + commentId)
        {
            CommentId = commentId;
        }
    }

    /// <summary>
    /// Company contact kind: a person record that also carries a company name, with the first name
    /// required.
    /// </summary>
    internal class CompanyContactRecordType : ItrisRecordType
    {
        internal static string SingularName => "Company Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// ItrisCursor compares against this exact string to decide when to overwrite companyName,
        /// so changing it changes that behaviour too.
        /// </summary>
        public override string EntityApiEndPoint => "contact";

        /// <summary>
        /// "companyName" is read into CompanyName. ItrisCursor replaces that JSON value with the
        /// name looked up from the record's companyId before mapping.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new System.Collections.Generic.Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor>
        {
            {"title", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Title},
            {"firstName", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName},
            {"middleName", AddressBookFieldDescriptorMiddleName},
            {"lastName", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.LastName},
            {"companyName", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName},
            {"profilePicture", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Picture }
        };

        /// <summary>
        /// Leaves out both companyName and profilePicture, so those two fields are only read, never
        /// mapped back.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new System.Collections.Generic.Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string>
        {
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Title, "title"},
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName, "firstName"},
            {AddressBookFieldDescriptorMiddleName, "middleName"},
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.LastName, "lastName"}
        };
        protected override IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] {
            IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName
        };

        public CompanyContactRecordType(ItrisAddin addin) : base(addin, "CompanyContact", "CompanyContact", true)
        {
        }

        public override System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<IXRIRIX.Common.CrmAddin.AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// Company kind: one field, the company name, which is also the only required descriptor.
    /// </summary>
    internal class CompanyRecordType : ItrisRecordType
    {
        internal static string SingularName => "Company";
        /// <summary>
        /// Spelled out because adding "s" to the singular would give the wrong plural.
        /// </summary>
        internal static string PluralName => "Companies";
        public override string EntityApiEndPoint => "company";

        /// <summary>
        /// The company's JSON property is "name", not "companyName" as in the contact kind.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new System.Collections.Generic.Dictionary<string, IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor>
        {
            {"name", IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName}
        };

        protected override System.Collections.Generic.Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new System.Collections.Generic.Dictionary<IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor, string>
        {
            {IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName, "name"}
        };

        protected override IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor[] {
            IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.CompanyName
        };

        public CompanyRecordType(ItrisAddin addin) : base(addin, "Company", "Company", true)
        {
        }

        public override System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<IXRIRIX.Common.CrmAddin.AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Base for all record kinds here. It supplies the id format, the dynamic field rules and image
    /// downloads, and each subclass supplies its endpoint and maps.
    /// </summary>
    internal abstract class ItrisRecordType : IXRIRIX.Common.CrmAddin.CrmRecordType
    {
        /// <summary>
        /// Path segment under the API base. ItrisCursor appends "/lastmodified" or
        /// "/{id}/attachments" to it.
        /// </summary>
        public abstract string EntityApiEndPoint { get; }

        /// <summary>
        /// The format item takes the record's key, so Id "Company" and key 5 give "Company/5".
        /// </summary>
        protected override string IdFormat => Id + "/{0}";

        /// <summary>
        /// Chosen again on every access, so it follows the addin's current CachedMode. ItrisCursor
        /// sets that flag to true in its constructor, which switches every record kind to the
        /// cached rules.
        /// </summary>
        protected override System.Collections.Generic.List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition> DynamicDescriptorDefinitions => _addin.CachedMode
            ? CachedDynamicDescriptorDefinitions
            : LiveDynamicDescriptorDefinitions;

        /// <summary>
        /// Cached rules: communications entries are sorted into phone or email by their numeric
        /// communicationMethod value. Each address yields a street field and a postal code field
        /// keyed by its locationName.
        /// </summary>
        protected System.Collections.Generic.List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition> CachedDynamicDescriptorDefinitions { get; } = new System.Collections.Generic.List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition>
        {
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                // Takes only communications entries whose communicationMethod equals 2. The field
                // id is "Phone_" followed by the entry's communicationMethodTypeName, and the
                // value comes from its value property.
                AbfdIdExpression = "Phone_@(path:{communicationMethodTypeName})",
                AbfValueExpression = "@(path:{value})",
                Selector = "$.communications[?(@.['communicationMethod'] == 2)]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Phone
            },
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Email_@(path:{communicationMethodTypeName})",
                AbfValueExpression = "@(path:{value})",
                Selector = "$.communications[?(@.['communicationMethod'] == 1)]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Email
            },
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{locationName})Street",
                AbfValueExpression = "@(path:{address})",
                Selector = "$.addresses[*]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street
            },
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{locationName})PostalCode",
                AbfValueExpression = "@(path:{postalCode})",
                Selector = "$.addresses[*]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.PostalCode
            }
        };

        /// <summary>
        /// Live rules: the address rules match the cached ones, but phone and email are told apart
        /// by the text of each communication's value, not by communicationMethod.
        /// </summary>
        protected System.Collections.Generic.List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition> LiveDynamicDescriptorDefinitions { get; } = new System.Collections.Generic.List<IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition>
        {
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                // A value counts as a phone when it has one or more characters and none of them is
                // an ASCII letter, so "+44 1234" matches and "ext 12" does not. The email rule
                // that follows takes any value containing "@".
                AbfdIdExpression = "Phone_@(path:{communicationMethodTypeName})",
                AbfValueExpression = "@(path:{value})",
                Selector = "$.communications[?(@.['value'] =~  /^[^a-zA-Z]+$/  )]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Phone
            },
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Email_@(path:{communicationMethodTypeName})",
                AbfValueExpression = "@(path:{value})",
                Selector = "$.communications[?(@.['value'] =~ /@/)]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Email
            },
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{locationName})Street",
                AbfValueExpression = "@(path:{address})",
                Selector = "$.addresses[*]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.Street
            },
            new IXRIRIX.Common.CrmAddin.DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{locationName})PostalCode",
                AbfValueExpression = "@(path:{postalCode})",
                Selector = "$.addresses[*]",
                BaseDescriptor = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.PostalCode
            }
        };

        /// <summary>
        /// Used only to download image attachments.
        /// </summary>
        private readonly ItrisRestClient _client;
        /// <summary>
        /// Kept so DynamicDescriptorDefinitions can read CachedMode at call time.
        /// </summary>
        private readonly ItrisAddin _addin;

        /// <summary>
        /// Passes id, name and canCreate straight through, and takes the REST client from the addin
        /// once, at construction.
        /// </summary>
        public ItrisRecordType(ItrisAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate)
        {
            _addin = addin;
            _client = addin.Client;
        }

        /// <summary>
        /// An Image descriptor whose value is a string is treated as an attachment id. The
        /// attachment's bytes become the field value. Every other pairing, including an image value
        /// that is not a string, goes to the base conversion.
        /// </summary>
        protected override IXRIRIX.Common.CrmAddin.AddressBookField GetAddressBookField(IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor descriptor, object value)
        {
            if (descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Image && value is string attachmentId)
            {
                // A blocking download, so building a record with a picture waits on one HTTP round
                // trip.
                var bytes = _client.DownloadAttachment(attachmentId);
                return new IXRIRIX.Common.CrmAddin.AddressBookField(descriptor, bytes);
            }

            return base.GetAddressBookField(descriptor, value);
        }
        
        /// <summary>
        /// A copy of the FirstName descriptor renamed "MiddleName". The applicant and contact maps
        /// use it in both directions for "middleName".
        /// </summary>
        internal static readonly IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor AddressBookFieldDescriptorMiddleName = IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor.FirstName.CloneWithNewName("MiddleName");
    }
}
