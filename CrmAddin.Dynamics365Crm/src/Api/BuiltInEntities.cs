/*
 * Defines a fixed catalogue of CRM entity descriptions as static Entity instances. Each one pairs
 * display and logical names in singular and collection form, names its primary id attribute (and
 * for some entities its name and image attributes), and carries an ordered list of Attribute
 * descriptions giving type name, logical name, format name, display name and, on some, a create
 * flag. The record entities spell out every attribute inline. The six activity entities call
 * NewActivityAttributes to get four common attributes plus one extra. Every instance is built
 * once, when the static fields are initialised, and is then reached through its field.
 */
using System.Collections.Generic;
using System.Linq;

namespace CrmAddin.Dynamics365Crm.Api
{
    /// <summary>
    /// Static, so it holds no instance state and cannot be instantiated. Being internal, its fields
    /// and helper are reachable only from the same assembly or from one granted internal access.
    /// Attribute here is the metadata type with AttributeTypeName, LogicalName, FormatName,
    /// DisplayName and IsValidForCreate. It cannot be System.Attribute, which is abstract and could
    /// not be created with new. Every entity below keeps one rule that holds case by case: its
    /// PrimaryIdAttribute equals the LogicalName of an attribute in its own list.
    /// </summary>
    internal static class BuiltInEntities
    {
        /// <summary>
        /// All fourteen entities are declarators of this single static field declaration, separated
        /// by commas. Their initialisers therefore run in textual order, Accounts first and
        /// Annotations last, before the class is first used. No initialiser reads another field;
        /// the only call is to the static method NewActivityAttributes, which touches no static
        /// state, so reordering the declarators would change no result. Each field holds one shared
        /// instance, so reading Accounts twice yields the same object. The fields are not readonly,
        /// so code in the assembly can assign a different Entity to one of them, and every later
        /// reader of that field sees the replacement.
        /// </summary>
        internal static Entity
            Accounts = new Entity
            {
                DisplayName = "Account",
                DisplayCollectionName = "Accounts",
                LogicalName = "account",
                LogicalCollectionName = "accounts",
                Enabled = true,
                HasActivities = true,
                PrimaryIdAttribute = "accountid",
                PrimaryNameAttribute = "name",
                PrimaryImageAttribute = "entityimage",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Accounts, Users, Contacts and Leads are the only entities here that set
                        // Enabled, HasActivities, PrimaryNameAttribute and PrimaryImageAttribute;
                        // the rest leave those at whatever Entity defaults to. Accounts lists 16
                        // attributes, and 14 carry IsValidForCreate = true. Only this entityimage
                        // entry and accountid lack it. The image attribute comes first and shares
                        // the logical name entityimage with PrimaryImageAttribute. The id is
                        // described as a StringType with FormatName "id" rather than as a
                        // UniqueidentifierType. Two entries, entityimage_url and description, set
                        // no DisplayName, and description is the only one with FormatName
                        // "Description".
                        AttributeTypeName = "ImageType",
                        LogicalName = "entityimage",
                        FormatName = "",
                        DisplayName = "Default Image"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "entityimage_url",
                        FormatName = "Url",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "accountid",
                        FormatName = "id",
                        DisplayName = "Account"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "name",
                        FormatName = "",
                        DisplayName = "Account Name",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "websiteurl",
                        FormatName = "Url",
                        DisplayName = "Website",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "Description",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line1",
                        FormatName = "",
                        DisplayName = "Address 1: Street 1",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line2",
                        FormatName = "",
                        DisplayName = "Address 1: Street 2",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line3",
                        FormatName = "",
                        DisplayName = "Address 1: Street 3",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_country",
                        FormatName = "",
                        DisplayName = "Address 1: Country/Region",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_county",
                        FormatName = "",
                        DisplayName = "Address 1: County",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_postalcode",
                        FormatName = "",
                        DisplayName = "Address 1: ZIP/Postal Code",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_city",
                        FormatName = "",
                        DisplayName = "Address 1: City",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone1",
                        FormatName = "Phone",
                        DisplayName = "Main Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone2",
                        FormatName = "Phone",
                        DisplayName = "Other Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone3",
                        FormatName = "Phone",
                        DisplayName = "Telephone 3",
                        IsValidForCreate = true
                    }
                }
            },
            Users = new Entity
            {
                DisplayName = "User",
                DisplayCollectionName = "Users",
                LogicalName = "systemuser",
                LogicalCollectionName = "systemusers",
                Enabled = true,
                HasActivities = true,
                PrimaryIdAttribute = "systemuserid",
                PrimaryNameAttribute = "fullname",
                PrimaryImageAttribute = "entityimage",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Users lists 12 attributes and marks none of them IsValidForCreate,
                        // unlike Accounts, Contacts and Leads, which flag their address and phone
                        // fields. Its first entry is an ImageType attribute whose logical name is
                        // photourl. Its id, systemuserid, is a StringType with an empty FormatName
                        // rather than the "id" format used by accountid, contactid and leadid. The
                        // phone fields are homephone and mobilephone instead of telephone1 to
                        // telephone3. The address display names drop the "Address 1:" prefix,
                        // except on address1_county. PrimaryNameAttribute fullname appears as the
                        // third entry.
                        AttributeTypeName = "ImageType",
                        LogicalName = "photourl",
                        FormatName = "",
                        DisplayName = "Photo URL"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "systemuserid",
                        FormatName = "",
                        DisplayName = "User"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "fullname",
                        FormatName = "",
                        DisplayName = "Full Name"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line1",
                        FormatName = "",
                        DisplayName = "Street 1"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line2",
                        FormatName = "",
                        DisplayName = "Street 2"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line3",
                        FormatName = "",
                        DisplayName = "Street 3"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_country",
                        FormatName = "",
                        DisplayName = "Country/Region"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_county",
                        FormatName = "",
                        DisplayName = "Address 1: County"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_postalcode",
                        FormatName = "",
                        DisplayName = "ZIP/Postal Code"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_city",
                        FormatName = "",
                        DisplayName = "City"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "homephone",
                        FormatName = "Phone",
                        DisplayName = "Home Phone"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "mobilephone",
                        FormatName = "Phone",
                        DisplayName = "Mobile Phone"
                    }
                }
            },
            Contacts = new Entity
            {
                DisplayName = "Contact",
                DisplayCollectionName = "Contacts",
                LogicalName = "contact",
                LogicalCollectionName = "contacts",
                Enabled = true,
                HasActivities = true,
                PrimaryIdAttribute = "contactid",
                PrimaryNameAttribute = "fullname",
                PrimaryImageAttribute = "entityimage",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Contacts lists 20 attributes, and 18 are IsValidForCreate; again only
                        // the image and the id, contactid (a StringType with format "id"), are
                        // not. Seven carry FormatName "Phone": telephone1 to telephone3,
                        // mobilephone, home2, business2 and company, the last labelled Company
                        // Phone. The same logical names telephone1 and telephone2 get different
                        // display names here (Business Phone, Home Phone) than on Accounts (Main
                        // Phone, Other Phone). A display name therefore cannot be carried from one
                        // entity to another by logical name. Unlike Accounts, description here has
                        // a DisplayName and an empty FormatName.
                        AttributeTypeName = "ImageType",
                        LogicalName = "entityimage",
                        FormatName = "",
                        DisplayName = "Entity Image"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "entityimage_url",
                        FormatName = "Url",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "contactid",
                        FormatName = "id",
                        DisplayName = "Contact"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "fullname",
                        FormatName = "",
                        DisplayName = "Full Name",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "websiteurl",
                        FormatName = "Url",
                        DisplayName = "Website",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line1",
                        FormatName = "",
                        DisplayName = "Address 1: Street 1",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line2",
                        FormatName = "",
                        DisplayName = "Address 1: Street 2",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line3",
                        FormatName = "",
                        DisplayName = "Address 1: Street 3",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_country",
                        FormatName = "",
                        DisplayName = "Address 1: Country/Region",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_county",
                        FormatName = "",
                        DisplayName = "Address 1: County",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_postalcode",
                        FormatName = "",
                        DisplayName = "Address 1: ZIP/Postal Code",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_city",
                        FormatName = "",
                        DisplayName = "Address 1: City",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone1",
                        FormatName = "Phone",
                        DisplayName = "Business Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone2",
                        FormatName = "Phone",
                        DisplayName = "Home Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone3",
                        FormatName = "Phone",
                        DisplayName = "Telephone 3",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "mobilephone",
                        FormatName = "Phone",
                        DisplayName = "Mobile Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "home2",
                        FormatName = "Phone",
                        DisplayName = "Home Phone 2",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "business2",
                        FormatName = "Phone",
                        DisplayName = "Business Phone 2",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "company",
                        FormatName = "Phone",
                        DisplayName = "Company Phone",
                        IsValidForCreate = true
                    }
                }
            },
            Leads = new Entity
            {
                DisplayName = "Lead",
                DisplayCollectionName = "Leads",
                LogicalName = "lead",
                LogicalCollectionName = "leads",
                Enabled = true,
                HasActivities = true,
                PrimaryIdAttribute = "leadid",
                PrimaryNameAttribute = "fullname",
                PrimaryImageAttribute = "entityimage",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Leads lists 22 attributes, the most of any entity here. Sixteen are
                        // IsValidForCreate: entityimage_url, companyname, fullname, websiteurl,
                        // description, the seven address fields and the four phone fields. The six
                        // without the flag are the image, the leadid id, the StringType subject,
                        // the DateTimeType modifiedon, the StateType statecode (labelled Status)
                        // and the StatusType statuscode (labelled Status Reason). Here telephone3
                        // is labelled Other Phone, whereas Accounts and Contacts label it
                        // Telephone 3. The trailing comma after the last entry is legal in a C#
                        // array initialiser and adds no element.
                        AttributeTypeName = "ImageType",
                        LogicalName = "entityimage",
                        FormatName = "",
                        DisplayName = "Entity Image"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "entityimage_url",
                        FormatName = "Url",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "leadid",
                        FormatName = "id",
                        DisplayName = "Lead"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "companyname",
                        FormatName = "",
                        DisplayName = "Company Name",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "fullname",
                        FormatName = "",
                        DisplayName = "Name",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "websiteurl",
                        FormatName = "Url",
                        DisplayName = "Website",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line1",
                        FormatName = "",
                        DisplayName = "Street 1",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line2",
                        FormatName = "",
                        DisplayName = "Street 2",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_line3",
                        FormatName = "",
                        DisplayName = "Street 3",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_country",
                        FormatName = "",
                        DisplayName = "Country/Region",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_county",
                        FormatName = "",
                        DisplayName = "Address 1: County",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_postalcode",
                        FormatName = "",
                        DisplayName = "ZIP/Postal Code",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "address1_city",
                        FormatName = "",
                        DisplayName = "City",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone1",
                        FormatName = "Phone",
                        DisplayName = "Business Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone2",
                        FormatName = "Phone",
                        DisplayName = "Home Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "telephone3",
                        FormatName = "Phone",
                        DisplayName = "Other Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "mobilephone",
                        FormatName = "Phone",
                        DisplayName = "Mobile Phone",
                        IsValidForCreate = true
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "subject",
                        FormatName = "",
                        DisplayName = "Subject"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "modifiedon",
                        FormatName = "",
                        DisplayName = "Modified On"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StatusType",
                        LogicalName = "statuscode",
                        FormatName = "",
                        DisplayName = "Status Reason"
                    },
                }
            },
            Incidents = new Entity
            {
                DisplayName = "Case",
                DisplayCollectionName = "Cases",
                LogicalName = "incident",
                LogicalCollectionName = "incidents",
                PrimaryIdAttribute = "incidentid",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // From Incidents on, no entity sets Enabled, HasActivities,
                        // PrimaryNameAttribute or PrimaryImageAttribute. Each list starts with its
                        // id, a UniqueidentifierType with an empty FormatName whose logical name
                        // matches PrimaryIdAttribute. No attribute in Incidents or any later
                        // entity sets IsValidForCreate. Incidents lists 11 attributes. They
                        // include four PicklistType codes (casetypecode, caseorigincode,
                        // incidentstagecode, prioritycode), the BooleanType isescalated, the
                        // StateType statecode and StatusType statuscode pair, and the DateTimeType
                        // createdon. The entity is displayed as Case and Cases, while its logical
                        // names stay incident and incidents.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "incidentid",
                        FormatName = "",
                        DisplayName = "Incident"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "title",
                        FormatName = "",
                        DisplayName = "Case Title"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "casetypecode",
                        FormatName = "",
                        DisplayName = "Case Type"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "caseorigincode",
                        FormatName = "",
                        DisplayName = "Origin"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "incidentstagecode",
                        FormatName = "",
                        DisplayName = "Case Stage"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "BooleanType",
                        LogicalName = "isescalated",
                        FormatName = "",
                        DisplayName = "Is Escalated"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "prioritycode",
                        FormatName = "",
                        DisplayName = "Priority"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StatusType",
                        LogicalName = "statuscode",
                        FormatName = "",
                        DisplayName = "Status Reason"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "createdon",
                        FormatName = "",
                        DisplayName = "Created On"
                    }
                }
            },
            Invoices = new Entity
            {
                DisplayName = "Invoice",
                DisplayCollectionName = "Invoices",
                LogicalName = "invoice",
                LogicalCollectionName = "invoices",
                PrimaryIdAttribute = "invoiceid",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Invoices lists seven attributes: its id, name (Invoice Name),
                        // description, duedate, statecode, statuscode and totalamount. duedate and
                        // SalesOrders' submitdate are the only two attributes in the class with
                        // FormatName DateOnly. Every other DateTimeType, such as modifiedon,
                        // createdon and scheduledend, has an empty format. totalamount is a
                        // MoneyType, a type that appears only here and on SalesOrders. Both
                        // statecode and statuscode are listed, labelled Status and Status Reason
                        // as on Leads and Incidents.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "invoiceid",
                        FormatName = "",
                        DisplayName = "Invoice"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "name",
                        FormatName = "",
                        DisplayName = "Invoice Name"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "duedate",
                        FormatName = "DateOnly",
                        DisplayName = "Due Date"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StatusType",
                        LogicalName = "statuscode",
                        FormatName = "",
                        DisplayName = "Status Reason"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "MoneyType",
                        LogicalName = "totalamount",
                        FormatName = "",
                        DisplayName = "Total Amount"
                    }
                }
            },
            Opportunities = new Entity
            {
                DisplayName = "Opportunity",
                DisplayCollectionName = "Opportunities",
                LogicalName = "opportunity",
                LogicalCollectionName = "opportunities",
                PrimaryIdAttribute = "opportunityid",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Opportunities lists six attributes. Of the record entities from
                        // Incidents to Quotes, it is the only one without a StateType statecode.
                        // Its name attribute is labelled Topic rather than Name.
                        // opportunityratingcode is its single PicklistType, shown as Rating.
                        // currentsituation is a plain StringType kept next to description, with an
                        // empty format like every string here. modifiedon is an ordinary
                        // DateTimeType with no DateOnly format, so it is not marked date-only the
                        // way Invoices' duedate is.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "opportunityid",
                        FormatName = "",
                        DisplayName = "Opportunity"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "name",
                        FormatName = "",
                        DisplayName = "Topic"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "modifiedon",
                        FormatName = "",
                        DisplayName = "Modified On"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "opportunityratingcode",
                        FormatName = "",
                        DisplayName = "Rating"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "currentsituation",
                        FormatName = "",
                        DisplayName = "Current Situation"
                    }
                }
            },
            SalesOrders = new Entity
            {
                DisplayName = "Order",
                DisplayCollectionName = "Orders",
                LogicalName = "salesorder",
                LogicalCollectionName = "salesorders",
                PrimaryIdAttribute = "salesorderid",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // SalesOrders lists six attributes: its id, name, description, submitdate,
                        // statecode and a MoneyType totalamount. submitdate is a DateTimeType with
                        // FormatName DateOnly, labelled Date Submitted. The list includes
                        // statecode but no StatusType statuscode, whereas Invoices and Incidents
                        // carry both. The display names are Order and Orders, while the logical
                        // names keep salesorder and salesorders, and the id attribute is
                        // salesorderid. Code that looks an entity up must therefore choose between
                        // the display and the logical form of its name.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "salesorderid",
                        FormatName = "",
                        DisplayName = "Order"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "name",
                        FormatName = "",
                        DisplayName = "Name"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "submitdate",
                        FormatName = "DateOnly",
                        DisplayName = "Date Submitted"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "MoneyType",
                        LogicalName = "totalamount",
                        FormatName = "",
                        DisplayName = "Total Amount"
                    }
                }
            },
            Quotes = new Entity
            {
                DisplayName = "Quote",
                DisplayCollectionName = "Quotes",
                LogicalName = "quote",
                LogicalCollectionName = "quotes",
                PrimaryIdAttribute = "quoteid",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Quotes lists five attributes: quoteid, name, description, modifiedon and
                        // statecode. It shares name, description and statecode with Invoices and
                        // SalesOrders but carries neither a MoneyType amount nor a DateOnly field.
                        // modifiedon is its only date, with an empty format.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "quoteid",
                        FormatName = "",
                        DisplayName = "Quote"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "name",
                        FormatName = "",
                        DisplayName = "Name"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "description",
                        FormatName = "",
                        DisplayName = "Description"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "modifiedon",
                        FormatName = "",
                        DisplayName = "Modified On"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    }
                }
            },
            Faxes = new Entity
            {
                DisplayName = "Fax",
                DisplayCollectionName = "Faxes",
                LogicalName = "fax",
                LogicalCollectionName = "faxes",
                PrimaryIdAttribute = "activityid",
                Attributes = NewActivityAttributes("Fax", extra: new[]
                {
                    new Attribute
                    {
                        // Every activity entity names activityid as its PrimaryIdAttribute, which
                        // matches the LogicalName of the first attribute NewActivityAttributes
                        // builds. Faxes passes only extra, and passes it by name, so
                        // dateDisplayName keeps its default of Due Date. Its fifth and last
                        // attribute is directioncode, a BooleanType labelled Direction. The named
                        // argument is needed because the second positional parameter is a string:
                        // passing the array in that position would not compile.
                        AttributeTypeName = "BooleanType",
                        LogicalName = "directioncode",
                        FormatName = "",
                        DisplayName = "Direction"
                    }
                })
            },
            Tasks = new Entity
            {
                DisplayName = "Task",
                DisplayCollectionName = "Tasks",
                LogicalName = "task",
                LogicalCollectionName = "tasks",
                PrimaryIdAttribute = "activityid",
                Attributes = NewActivityAttributes("Task", extra: new[]
                {
                    new Attribute
                    {
                        // Tasks adds a StateType statecode instead of directioncode. Its five
                        // attributes come out in this order: activityid (displayed as Task),
                        // subject, description, scheduledend (Due Date) and statecode. The four
                        // common attributes always precede any extra ones.
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    }
                })
            },
            Appointments = new Entity
            {
                DisplayName = "Appointment",
                DisplayCollectionName = "Appointments",
                LogicalName = "appointment",
                LogicalCollectionName = "appointments",
                PrimaryIdAttribute = "activityid",
                Attributes = NewActivityAttributes("Appointment", "End Time", new[]
                {
                    new Attribute
                    {
                        // Appointments is one of two callers that pass all three arguments
                        // positionally. The second argument, End Time, becomes the DisplayName of
                        // scheduledend. The same logical name therefore shows as End Time here but
                        // Due Date on Tasks, Faxes, Emails and Letters. Its extra attribute is
                        // statecode, as on Tasks, and it has no directioncode.
                        AttributeTypeName = "StateType",
                        LogicalName = "statecode",
                        FormatName = "",
                        DisplayName = "Status"
                    }
                })
            },
            Emails = new Entity
            {
                DisplayName = "Email",
                DisplayCollectionName = "Emails",
                LogicalName = "email",
                LogicalCollectionName = "emails",
                PrimaryIdAttribute = "activityid",
                Attributes = NewActivityAttributes("Email", extra: new[]
                {
                    new Attribute
                    {
                        // Emails matches Faxes and Letters: the default Due Date label for
                        // scheduledend, and directioncode as its one extra attribute. Its
                        // activityid is displayed as Email, the value passed as idDisplayName.
                        // Each call to the helper creates fresh Attribute objects. Emails
                        // therefore shares no Attribute instance with any other activity entity,
                        // even where logical names and display names coincide.
                        AttributeTypeName = "BooleanType",
                        LogicalName = "directioncode",
                        FormatName = "",
                        DisplayName = "Direction"
                    }
                })
            },
            PhoneCalls = new Entity
            {
                DisplayName = "Phone call",
                DisplayCollectionName = "Phone calls",
                LogicalName = "phonecall",
                LogicalCollectionName = "phonecalls",
                PrimaryIdAttribute = "activityid",
                Attributes = NewActivityAttributes("Phone Call", "Due", new[]
                {
                    new Attribute
                    {
                        // PhoneCalls passes Due as dateDisplayName, so scheduledend is labelled
                        // Due here rather than Due Date. It passes Phone Call as idDisplayName,
                        // which differs in letter case from the entity's DisplayName, Phone call.
                        // Its extra attribute is directioncode, as on Faxes, Emails and Letters.
                        AttributeTypeName = "BooleanType",
                        LogicalName = "directioncode",
                        FormatName = "",
                        DisplayName = "Direction"
                    }
                })
            },
            Letters = new Entity
            {
                DisplayName = "Letter",
                DisplayCollectionName = "Letters",
                LogicalName = "letter",
                LogicalCollectionName = "letters",
                PrimaryIdAttribute = "activityid",
                Attributes = NewActivityAttributes("Letter", extra: new[]
                {
                    new Attribute
                    {
                        // Letters uses the default date label and adds directioncode, so its five
                        // attributes mirror those of Faxes and Emails apart from the id display
                        // name, Letter. It is the last of the six entities built through
                        // NewActivityAttributes.
                        AttributeTypeName = "BooleanType",
                        LogicalName = "directioncode",
                        FormatName = "",
                        DisplayName = "Direction"
                    }
                })
            },
            Posts = new Entity
            {
                DisplayCollectionName = "Posts",
                DisplayName = "Post",
                LogicalCollectionName = "posts",
                LogicalName = "post",
                PrimaryIdAttribute = "postid",
                CanPop = false,
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Posts is the only entity here that sets CanPop, to false; every other
                        // entity leaves CanPop at whatever Entity defaults to. Its five attributes
                        // are postid, the PicklistType fields type and source, the StringType
                        // text, and modifiedon. The initialiser lists DisplayCollectionName before
                        // DisplayName, and the logical collection name before the logical name.
                        // That only changes the order in which the property setters run.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "postid",
                        FormatName = "",
                        DisplayName = "Post"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "type",
                        FormatName = "",
                        DisplayName = "Type"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "text",
                        FormatName = "",
                        DisplayName = "Text"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "modifiedon",
                        FormatName = "",
                        DisplayName = "Modified On"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "PicklistType",
                        LogicalName = "source",
                        FormatName = "",
                        DisplayName = "Source"
                    }
                }
            },
            Annotations = new Entity
            {
                DisplayCollectionName = "Notes",
                DisplayName = "Note",
                LogicalCollectionName = "annotations",
                LogicalName = "annotation",
                PrimaryIdAttribute = "annotationid",
                Attributes = new[]
                {
                    new Attribute
                    {
                        // Annotations is the last declarator, so its initialiser closes the field
                        // declaration with the semicolon. It is displayed as Note and Notes while
                        // its logical names are annotation and annotations. Of its nine
                        // attributes, notetext is the only MemoType and filesize the only
                        // IntegerType in the class. subject is labelled Title and notetext
                        // Description. The document fields isdocument (BooleanType), filename,
                        // mimetype and documentbody (StringType) follow modifiedon, with filesize
                        // last.
                        AttributeTypeName = "UniqueidentifierType",
                        LogicalName = "annotationid",
                        FormatName = "",
                        DisplayName ="Note"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "subject",
                        FormatName = "",
                        DisplayName ="Title"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "MemoType",
                        LogicalName = "notetext",
                        FormatName = "",
                        DisplayName ="Description"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "DateTimeType",
                        LogicalName = "modifiedon",
                        FormatName = "",
                        DisplayName = "Modified On"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "BooleanType",
                        LogicalName = "isdocument",
                        FormatName = "",
                        DisplayName = "Is Document"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "filename",
                        FormatName = "",
                        DisplayName = "File Name"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "mimetype",
                        FormatName = "",
                        DisplayName = "Mime Type"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "StringType",
                        LogicalName = "documentbody",
                        FormatName = "",
                        DisplayName = "Document"
                    },
                    new Attribute
                    {
                        AttributeTypeName = "IntegerType",
                        LogicalName = "filesize",
                        FormatName = "",
                        DisplayName = "File Size (Bytes)"
                    }
                }
            };

        /// <summary>
        /// Builds the attribute list shared by the activity entities: four attributes with fixed
        /// logical names, followed by any extra ones. The first and last display names come from
        /// the parameters. dateDisplayName defaults to Due Date and extra to null, so a call with
        /// only an id label yields exactly four attributes. The method reads no static field, which
        /// lets the static field initialisers above call it while the class is still being
        /// initialised. For example, NewActivityAttributes("Fax", extra: one directioncode
        /// attribute) yields activityid (Fax), subject, description, scheduledend (Due Date) and
        /// then directioncode.
        /// </summary>
        internal static IEnumerable<Attribute> NewActivityAttributes(string idDisplayName,
            string dateDisplayName = "Due Date", IEnumerable<Attribute> extra = null)
        {
            // Each call allocates a new array and new Attribute objects, so no two callers share
            // an Attribute instance. The array always holds exactly these four entries in this
            // order, and a caller enumerating the result sees them before any extra attributes.
            var attrs = new[]
            {
                new Attribute
                {
                    // The id attribute is always named activityid, and every entity built from
                    // this helper names activityid as its PrimaryIdAttribute, matching this entry.
                    // Only its DisplayName varies. It is taken straight from idDisplayName, with
                    // no check for null or empty.
                    AttributeTypeName = "UniqueidentifierType",
                    LogicalName = "activityid",
                    FormatName = "",
                    DisplayName = idDisplayName
                },
                new Attribute
                {
                    AttributeTypeName = "StringType",
                    LogicalName = "subject",
                    FormatName = "",
                    DisplayName = "Subject"
                },
                new Attribute
                {
                    AttributeTypeName = "StringType",
                    LogicalName = "description",
                    FormatName = "",
                    DisplayName = "Description"
                },
                new Attribute
                {
                    AttributeTypeName = "DateTimeType",
                    LogicalName = "scheduledend",
                    FormatName = "",
                    DisplayName = dateDisplayName
                }
            };
            // When extra is null, the four-element array itself is returned, typed as
            // IEnumerable<Attribute>. Otherwise Enumerable.Concat joins the array and extra into a
            // lazy sequence; the null check comes first because Concat throws
            // ArgumentNullException on a null second sequence. The joined sequence copies nothing:
            // each enumeration walks the array and then extra again. If extra were a collection
            // changed after the call, later enumerations would see the change. Every caller here
            // passes a new one-element array, giving five attributes. An empty extra yields the
            // same four attributes as null.
            return extra == null ? attrs : attrs.Concat(extra);
        }
    }
}
