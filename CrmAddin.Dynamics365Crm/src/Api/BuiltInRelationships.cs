/*
 * Builds a fixed catalogue of standard CRM relationships and hands out the related-record types
 * for one parent entity. Three factory helpers turn a few names into full Relationship arguments
 * using naming patterns. The Relationships property builds the array once and caches it, so every
 * caller shares the same Relationship objects. GetRelationsOfEntity writes an addin into those
 * shared objects before it filters them, so later calls see the addin set by the first one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
namespace CrmAddin.Dynamics365Crm.Api
{
    internal static class BuiltInRelationships
    {
        /// <summary>
        /// Stays null until Relationships is first read, then holds the one shared array.
        /// </summary>
        private static Relationship[] _relationships = null;

        /// <summary>
        /// Builds an activity row from the parent entity name. For example, ("Account_Emails",
        /// "Emails", "email", "account") passes "regardingobjectid_account", "accountid" and
        /// "activityid". It then passes subject, description and scheduledend, the icon attribute
        /// "directioncode" unless another is given, and RelatedDataKind.Single, which the other two
        /// helpers do not pass.
        /// </summary>
        private static Relationship NewActivityRelationship(string schemaName, string displayName,
            string referencingEntity, string referencedEntity, string iconAttribute = "directioncode") => new Relationship(
                schemaName, displayName, referencingEntity, referencedEntity,
                $"regardingobjectid_{referencedEntity}", $"{referencedEntity}id", "activityid",
                "subject", "description", "scheduledend", iconAttribute, RelatedDataKind.Single);

        /// <summary>
        /// Derives the schema name, the lookup and both id attributes from the two entity names.
        /// For example, ("incident", "account") yields "incident_customer_accounts",
        /// "customerid_account", "accountid" and "incidentid". The icon attribute defaults to
        /// "statecode".
        /// </summary>
        private static Relationship NewCustomerRelationship(string referencing, string referenced, string displayName,
            string titleAttribute, string descriptionAttribute, string dateAttribute,
            string iconAttribute = "statecode") => new Relationship(
                $"{referencing}_customer_{referenced}s", displayName, referencing, referenced,
                $"customerid_{referenced}", $"{referenced}id", $"{referencing}id",
                titleAttribute, descriptionAttribute, dateAttribute, iconAttribute);

        /// <summary>
        /// Same scheme as the customer helper, but with a "parent" lookup, and the date attribute
        /// defaults to modifiedon. For example, ("account", "account") yields
        /// "account_parent_account", "parentaccountid", "accountid" and "accountid".
        /// </summary>
        private static Relationship NewParentRelationship(string referencing, string referenced, string displayName,
            string titleAttribute, string descriptionAttribute, string dateAttribute = "modifiedon",
            string iconAttribute = "statecode") => new Relationship(
                $"{referencing}_parent_{referenced}", displayName, referencing, referenced,
                $"parent{referenced}id", $"{referenced}id", $"{referencing}id",
                titleAttribute, descriptionAttribute, dateAttribute, iconAttribute);

        internal static Relationship[] Relationships
        {
            get
            {

                // The array is created only when the field is still null, and later reads return
                // the same instance. Rows whose names do not fit a helper pattern are built
                // directly: contacts use a "parentcustomerid_" lookup, notes use "objectid_", and
                // posts use a two-segment slash path. Only account and contact appear as parents
                // of cases, orders and leads; lead is the parent only of activities, notes and
                // posts.
                return _relationships ?? (_relationships =
                    new[]
                    {
                        NewParentRelationship("account","account","Accounts","name","description"), // manage account hierarchies
                        NewCustomerRelationship("incident","account","Cases","title","description","createdon"),
                        new Relationship("contact_customer_accounts","Contacts","contact",
                            "account", "parentcustomerid_account","accountid","contactid",
                            "fullname","description","modifiedon","statecode"),

                        NewCustomerRelationship("invoice","account","Invoices","name","description","duedate"),
                        NewParentRelationship("lead","account","Leads","subject","description"),
                        NewParentRelationship("opportunity","account","Opportunities","name","description","modifiedon","opportunityratingcode"),
                        
                        NewCustomerRelationship("salesorder","account","Orders","name","description","submitdate"),
                        NewCustomerRelationship("quote","account","Quotes","name","description","modifiedon"),
                        
                        // activity stream
                        NewActivityRelationship("Account_Appointments", "Appointments", "appointment", "account", "statecode"),
                        NewActivityRelationship("Account_Emails", "Emails", "email", "account"),
                        NewActivityRelationship("Account_Faxes", "Faxes", "fax", "account"),
                        NewActivityRelationship("Account_Letters", "Letters", "letter", "account"),
                        NewActivityRelationship("Account_PhoneCalls", "Phone calls", "phonecall", "account"),
                        NewActivityRelationship("Account_Tasks", "Tasks", "task", "account", "statecode"),
                        new Relationship("Account_Annotation", "Notes", "annotation", "account",
                            "objectid_account", "accountid", "annotationid", "subject", "notetext", "modifiedon", "isdocument"),
                        new Relationship("account_PostRegardings", "Posts", "post", "account",
                            "postregardingid/regardingobjectid_account", "accountid", "postid", "type", "text", "modifiedon", "source"),

                        NewCustomerRelationship("incident","contact","Cases","title","description","createdon"),
                        new Relationship("contact_customer_contacts","Contacts","contact",
                            "contact", "parentcustomerid_contact","contactid","contactid",
                            "fullname","description","modifiedon","statecode"),

                        NewCustomerRelationship("invoice","contact","Invoices","name","description","duedate"),
                        NewCustomerRelationship("salesorder","contact","Orders","name","description","submitdate"),
                        NewCustomerRelationship("quote","contact","Quotes","name","description","modifiedon"),
                        NewParentRelationship("lead","contact","Leads","subject","description"),
                        NewParentRelationship("opportunity","contact","Opportunities","name","description","modifiedon","opportunityratingcode"),

                        NewActivityRelationship("Contact_Appointments", "Appointments", "appointment", "contact", "statecode"),
                        NewActivityRelationship("Contact_Emails", "Emails", "email", "contact"),
                        NewActivityRelationship("Contact_Faxes", "Faxes", "fax", "contact"),
                        NewActivityRelationship("Contact_Letters", "Letters", "letter", "contact"),
                        NewActivityRelationship("Contact_PhoneCalls", "Phone calls", "phonecall", "contact"),
                        NewActivityRelationship("Contact_Tasks", "Tasks", "task", "contact", "statecode"),
                        new Relationship("Contact_Annotation", "Notes", "annotation", "contact",
                            "objectid_contact", "contactid", "annotationid", "subject", "notetext", "modifiedon", "isdocument"),
                        new Relationship("contact_PostRegardings", "Posts", "post", "contact",
                            "postregardingid/regardingobjectid_contact", "contactid", "postid", "type", "text", "modifiedon", "source"),


                        NewActivityRelationship("Lead_Appointments", "Appointments", "appointment", "lead", "statecode"),
                        NewActivityRelationship("Lead_Emails", "Emails", "email", "lead"),
                        NewActivityRelationship("Lead_Faxes", "Faxes", "fax", "lead"),
                        NewActivityRelationship("Lead_Letters", "Letters", "letter", "lead"),
                        NewActivityRelationship("Lead_PhoneCalls", "Phone calls", "phonecall", "lead"),
                        NewActivityRelationship("Lead_Tasks", "Tasks", "task", "lead", "statecode"),
                        new Relationship("Lead_Annotation", "Notes", "annotation", "lead",
                            "objectid_lead", "leadid", "annotationid", "subject", "notetext", "modifiedon", "isdocument"),
                        new Relationship("lead_PostRegardings", "Posts", "post", "lead",
                            "postregardingid/regardingobjectid_lead", "leadid", "postid", "type", "text", "modifiedon", "source"),

                    });
            }
        }

        /// <summary>
        /// Returns the RdrType of each catalogue row whose referenced entity equals the given name.
        /// The comparison is an exact, case-sensitive string match, so an unknown, differently
        /// cased or null name yields an empty sequence.
        /// </summary>
        internal static IEnumerable<RelatedDataRecordType> GetRelationsOfEntity(Dynamics365Addin addin, string entity)
        {
            foreach (var relationship in Relationships)
            {
                // Only unset addins are filled in. Once the first call stores its addin, a later
                // call with a different addin leaves the cached rows unchanged.
                if (relationship.Addin == null)
                {
                    relationship.Addin = addin;
                }
            }
            // Where and Select are deferred, so the filter runs when the caller enumerates the
            // result, against the same cached array.
            return Relationships.Where(r => r.ReferencedEntity == entity).Select(r => r.RdrType);
        }
    }
}
