/*
 * Json.NET models for CRM API payloads: paged list responses, users, tasks, notes, opportunities
 * and orders, with their contact, address and phone parts. Every class has the same JsonObject
 * attribute. PascalCase names therefore map to snake_case JSON keys (ZipFour to zip_four, Line1 to
 * line1), and null properties are left out when an object is serialized. Each List...Response
 * class derives from ListResponse, so the paging fields sit beside one typed array. Value-type
 * members such as dates, ids and amounts cannot be null, so a key missing from the JSON leaves
 * them at their default.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Keap.Api
{
    /// <summary>
    /// Base of every paged response in this file. A subclass adds only its own typed list, so
    /// paging is read the same way for each endpoint.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListResponse
    {
        /// <summary>
        /// An int, so a missing count key reads as 0 rather than null.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Next and Previous stay null when the JSON lacks them. Because nulls are ignored, they
        /// are also left out if the object is serialized again.
        /// </summary>
        public string Next { get; set; }
        public string Previous { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class PhoneNumber
    {
        public string Field { get; set; }
        public string Number { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Shared by User.Address and Order.ShippingInformation. CountryCode binds to country_code and
    /// ZipFour to zip_four.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Address
    {
        public string CountryCode { get; set; }
        public string Field { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Locality { get; set; }
        public string Region { get; set; }
        public string ZipCode { get; set; }
        public string ZipFour { get; set; }
    }

    /// <summary>
    /// Extends Entity. The fax and phone lists reuse PhoneNumber, and a list missing from the JSON
    /// stays null rather than empty.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class User : Entity
    {
        public string CompanyName { get; set; }
        public Address Address { get; set; }
        public string EmailAddress { get; set; }
        public string FamilyName { get; set; }
        public IEnumerable<PhoneNumber> FaxNumbers { get; set; }
        public string GivenName { get; set; }
        public string JobTitle { get; set; }
        public IEnumerable<PhoneNumber> PhoneNumbers { get; set; }
    }

    // POCO classes
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class UserInfo
    {
        /// <summary>
        /// Binds to the key email, which differs from User.EmailAddress (email_address).
        /// RestClient.GetUserInfoAsync fills this class, and RestClient.Me holds the result.
        /// </summary>
        public string Email { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public int GlobalUserId { get; set; }
        public string InfusionsoftId { get; set; }
        public string MiddleName { get; set; }
        public string PreferredName { get; set; }
        public string Sub { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListFilesResponse : ListResponse
    {
        public IReadOnlyList<File> Files { get; set; }
    }

    /// <summary>
    /// Read from and posted to the tasks endpoint. Members marked DefaultValueHandling.Ignore are
    /// dropped when they equal their default, so a new task with Id 0 sends no id key.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class KeapTask
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// Completed, CompletionDate and DueDate have no ignore setting, so they are always
        /// written, including a false flag and unset dates.
        /// </summary>
        public bool Completed { get; set; }
        public DateTime CompletionDate { get; set; }

        /// <summary>
        /// A null Contact is left out of the JSON instead of being written as null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Contact Contact { get; set; }

        public string Description { get; set; }
        public DateTime DueDate { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Left out while it equals default(DateTime), so a task built locally does not send the
        /// minimum date.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime CreationDate { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Priority { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Url { get; set; }

        /// <summary>
        /// A long, so 0 is its default and is omitted. This matches the 0 that RestClient treats as
        /// "no user filter".
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long UserId { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListTasksResponse : ListResponse
    {
        public IReadOnlyList<KeapTask> Tasks { get; set; }
    }


    /// <summary>
    /// ContactId, Id and UserId are longs, so a missing key reads as 0. That is the same value
    /// RestClient's list methods treat as no filter.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Note
    {
        public string Body { get; set; }
        public long ContactId { get; set; }
        public DateTime DateCreated { get; set; }
        public long Id { get; set; }
        public DateTime LastUpdated { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public long UserId { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListNotesResponse : ListResponse
    {
        public IReadOnlyList<Note> Notes { get; set; }
    }


    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Opportunity
    {
        public DateTime DateCreated { get; set; }
        public DateTime EstimatedCloseDate { get; set; }
        public long Id { get; set; }
        public string OpportunityNotes { get; set; }
        public string OpportunityTitle { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListOpportunitiesResponse : ListResponse
    {
        public IReadOnlyList<Opportunity> Opportunities { get; set; }
    }

    /// <summary>
    /// Contact uses the smaller OrderContactDetails shape rather than Contact, and
    /// ShippingInformation reuses Address.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Order
    {
        public long Id { get; set; }
        public OrderContactDetails Contact { get; set; }
        public string Notes { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string Terms { get; set; }
        /// <summary>
        /// Total, TotalPaid and TotalDue are doubles, so amounts carry binary floating-point
        /// rounding.
        /// </summary>
        public double Total { get; set; }
        public double TotalPaid { get; set; }
        public double TotalDue { get; set; }
        public DateTime OrderDate { get; set; }
        public Address ShippingInformation { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class OrderContactDetails
    {
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public long Id { get; set; }
        public string JobTitle { get; set; }
        public string LastName { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ListOrdersResponse : ListResponse
    {
        public IReadOnlyList<Order> Orders { get; set; }
    }
}
