using System;
using IXRIRIX.Common.Core;

namespace CrmAddin.Outlook.Common
{
    /// <summary>
    /// Where a session does its work: OutOfProcess sessions hand every call to a session of type Outlook in the server
    /// (CrmAddin.Outlook.Server), which talks to Outlook.
    /// </summary>
    public enum SessionType
    {
        OutOfProcess,
        Outlook
    }

    /// <summary>
    /// The kind of an address book entry: a contact of a contacts folder, or a user of the global address list.
    /// </summary>
    public enum RdoType
    {
        CONTACT,
        EXCHANGEUSER
    }

    public class OutlookProfile
    {
        public string Name { get; set; }
        public bool IsDefault { get; set; }
    }

    public class Store
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
    }

    public class Folder
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DefaultMessageClass { get; set; }
    }

    /// <summary>
    /// A contact or address entry; its properties carry Outlook's names, which the add-in's field descriptors match.
    /// </summary>
    public class OutlookContact
    {
        public string EntryID { get; set; }
        public string _EntryType { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string WebPage { get; set; }
        public string Categories { get; set; }
        public string Body { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string IsdnNumber { get; set; }
        public string PagerNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string TtyTddTelephoneNumber { get; set; }

        public static RdoType GetRdoType(string entryType) => (RdoType)Enum.Parse(typeof(RdoType), entryType, true);
    }

    public class OutlookMailItem
    {
        public string EntryID { get; set; }
        public string ConversationTopic { get; set; }
        public string Body { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string To { get; set; }
        public bool Sent { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime ReceivedTime { get; set; }
    }

    public class OutlookAppointment
    {
        public string Id { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public string Organizer { get; set; }
        public string RequiredAttendees { get; set; }
        public DateTime UtcStart { get; set; }
        public DateTime UtcEnd { get; set; }
    }

    /// <summary>
    /// A search as it can be sent to the server: the number as its search digits.
    /// </summary>
    public class SerializableSearchParameters
    {
        public string Id { get; set; }
        public string TelephoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string[] Names { get; set; }
        public string Query { get; set; }
        public int Offset { get; set; }
        public int Count { get; set; }

        public static SerializableSearchParameters FromSearchParameters(SearchParameters p) => new SerializableSearchParameters
        {
            Id = p.Id, TelephoneNumber = p.TelephoneNumber?.SearchDigits, EmailAddress = p.EmailAddress, Names = p.Names, Query = p.Query, Offset = p.Offset, Count = p.Count
        };
    }
}
