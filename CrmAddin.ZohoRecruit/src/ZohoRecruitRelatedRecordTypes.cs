/*
 * Declares six related-record types for the Zoho Recruit add-in. Each one derives from
 * ZohoRecruitRelatedDataRecordType and differs only in two things: its Fields table and the three
 * values its constructor passes to the base. Each Fields table maps well-known roles to a label
 * and a source field name. Each constructor passes an underscored name, a spaced singular label,
 * and RelatedDataKind.Activity. Every table starts with the same five roles in the same order: Id,
 * DateTime, Description, Title and Icon. Extra entries use the Other role.
 */
using System;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoRecruit
{
    /// <summary>
    /// In the Interviews table, the two Other entries use dotted paths such as Client_Name.name
    /// rather than plain field names. No other type's table does this.
    /// </summary>
    internal class ZohoRecruitRelatedInterviewsType : ZohoRecruitRelatedDataRecordType
    {
        /// <summary>
        /// Subject holds the start time, so interviews are labelled by when they happen; Title
        /// carries the interview name.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new []
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start", "Start_DateTime"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Schedule Comments", "Schedule_Comments"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "Interview_Name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Interview"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Client Name", "Client_Name.name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Posting Title", "Posting_Title.name")
        };

        /// <summary>
        /// Passes "Interviews" as the underscored name and "Interview" as the label. This
        /// constructor, like every other one here, passes RelatedDataKind.Activity.
        /// </summary>
        public ZohoRecruitRelatedInterviewsType(ZohoRecruitAddin addin) 
            : base(addin, "Interviews", "Interview", RelatedDataKind.Activity)
        {
        }
    }

    /// <summary>
    /// Invited events map their fields to names that match their labels: Date, Description and
    /// Title.
    /// </summary>
    internal class ZohoRecruitRelatedInvitedEventsType : ZohoRecruitRelatedDataRecordType
    {
        /// <summary>
        /// This table has exactly the five shared roles and no Other entry. The get-only
        /// auto-property's initializer builds the array once for each instance.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get;} = new []
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "Date"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "Title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Event")
        };

        /// <summary>
        /// "Invited_Events" keeps its underscore, while the label "Invited Event" is spaced and
        /// singular. This is the same pattern the other types follow.
        /// </summary>
        public ZohoRecruitRelatedInvitedEventsType(ZohoRecruitAddin addin) 
            : base(addin, "Invited_Events", "Invited Event", RelatedDataKind.Activity)
        {
        }
    }

    /// <summary>
    /// To-dos are the only type here whose Icon entry is not a fixed word.
    /// </summary>
    internal class ZohoRecruitRelatedTodosType : ZohoRecruitRelatedDataRecordType
    {
        /// <summary>
        /// The Icon source ":Activity_Type" begins with a colon and names the same Activity_Type
        /// field that the Other entry labels "Type". Every other Icon entry here names a fixed word
        /// such as "Event".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new []
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "Date"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "Subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", ":Activity_Type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Type", "Activity_Type")
        };

        /// <summary>
        /// The label "To-Do" uses a hyphen, unlike the underscored name "To_Dos".
        /// </summary>
        public ZohoRecruitRelatedTodosType(ZohoRecruitAddin addin) 
            : base(addin, "To_Dos", "To-Do", RelatedDataKind.Activity)
        {
        }
    }

    /// <summary>
    /// Job openings use Last_Activity_Time as their DateTime field and Posting_Title as their
    /// Title.
    /// </summary>
    internal class ZohoRecruitRelatedJobOpeningsType : ZohoRecruitRelatedDataRecordType
    {
        /// <summary>
        /// The trailing comma after the Icon entry is allowed in a C# array initializer and adds no
        /// element, so the table still has five entries.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new []
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Last Activity Time", "Last_Activity_Time"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Job Description", "Job_Description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Posting Title", "Posting_Title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "JobOpening"),
        };

        /// <summary>
        /// Passes "Job_Openings" and "Job Opening" together with RelatedDataKind.Activity.
        /// </summary>
        public ZohoRecruitRelatedJobOpeningsType(ZohoRecruitAddin addin) 
            : base(addin, "Job_Openings", "Job Opening", RelatedDataKind.Activity)
        {
        }
    }

    /// <summary>
    /// Contacts are titled by Full_Name and dated by Last_Activity_Time.
    /// </summary>
    internal class ZohoRecruitRelatedContactsType : ZohoRecruitRelatedDataRecordType
    {
        /// <summary>
        /// Same five-role layout as the job openings table. Only the Description and Title sources
        /// differ: Description and Full_Name.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new []
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Last Activity Time", "Last_Activity_Time"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Full Name", "Full_Name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Contact"),
        };

        /// <summary>
        /// Passes "Contacts" and "Contact" together with RelatedDataKind.Activity.
        /// </summary>
        public ZohoRecruitRelatedContactsType(ZohoRecruitAddin addin) 
            : base(addin, "Contacts", "Contact", RelatedDataKind.Activity)
        {
        }
    }

    /// <summary>
    /// The underscored name "Child_Clients" and the label "Member Client" are different words,
    /// unlike the other types, where the label mirrors the name.
    /// </summary>
    internal class ZohoRecruitRelatedMemberClientsType : ZohoRecruitRelatedDataRecordType
    {
        /// <summary>
        /// The Title uses Client_Name directly, whereas the Interviews table reads Client_Name.name
        /// as an Other entry. Description is drawn from About.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new []
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Last Activity Time", "Last_Activity_Time"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "About", "About"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "Client_Name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Client"),
        };

        /// <summary>
        /// Passes "Child_Clients" and "Member Client" together with RelatedDataKind.Activity.
        /// </summary>
        public ZohoRecruitRelatedMemberClientsType(ZohoRecruitAddin addin) 
            : base(addin, "Child_Clients", "Member Client", RelatedDataKind.Activity)
        {
        }
    }
}
