/*
 * Maps a user-profile reply shaped as a SCIM user resource, as the schemas array and the urn:scim
 * key show. MeDto is the root; it nests Name, Meta, an Email array and a
 * UrnScimSchemasExtensionGetgo10 object, which in turn holds LoginOptions, SocialGraphVisibility
 * and an Account array. Meta is also used by UserDataResponseDto, so changing it changes both
 * replies. The classes hold data only, with no logic or call order.
 */
using System;
using Device.Goto.Client.Utils;
using Newtonsoft.Json;


namespace Device.Goto.Client.DTO
{
    public class MeDto
    {
        [JsonProperty("schemas")]
        public string[] Schemas { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        /// <summary>
        /// Property and type are both named Name, which C# permits. This type is separate from the
        /// string Name properties on the other DTOs.
        /// </summary>
        [JsonProperty("name")]
        public Name Name { get; set; }

        [JsonProperty("meta")]
        public Meta Meta { get; set; }

        /// <summary>
        /// This DTO does not require exactly one entry to have Primary set, so choose the primary
        /// address by the flag rather than by position.
        /// </summary>
        [JsonProperty("emails")]
        public Email[] Emails { get; set; }

        [JsonProperty("entitlements")]
        public string[] Entitlements { get; set; }

        /// <summary>
        /// The JSON key contains colons and a dot, which a C# identifier cannot, so this attribute
        /// is the only link between the key and the property. The property can be renamed freely,
        /// but the string must stay exact.
        /// </summary>
        [JsonProperty("urn:scim:schemas:extension:getgo:1.0")]
        public UrnScimSchemasExtensionGetgo10 UrnScimSchemasExtensionGetGo10 { get; set; }
    }

    public class Email
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("primary")]
        public bool Primary { get; set; }
    }

    public class Meta
    {
        /// <summary>
        /// Newtonsoft builds a Uri from the JSON string, and a string Uri cannot parse makes
        /// deserialization fail.
        /// </summary>
        [JsonProperty("location")]
        public Uri Location { get; set; }

        /// <summary>
        /// Not nullable, so a missing key leaves default(DateTimeOffset) and a JSON null throws
        /// under default settings.
        /// </summary>
        [JsonProperty("created")]
        public DateTimeOffset Created { get; set; }

        [JsonProperty("errors")]
        public string[] Errors { get; set; }
    }

    public class Name
    {
        [JsonProperty("givenName")]
        public string GivenName { get; set; }

        [JsonProperty("familyName")]
        public string FamilyName { get; set; }
    }

    public class UrnScimSchemasExtensionGetgo10
    {
        [JsonProperty("emailVerified")]
        public bool EmailVerified { get; set; }

        /// <summary>
        /// Follows the same non-nullable rule as Meta.Created.
        /// </summary>
        [JsonProperty("emailVerificationTime")]
        public DateTimeOffset EmailVerificationTime { get; set; }

        [JsonProperty("organizationMember")]
        public bool OrganizationMember { get; set; }

        [JsonProperty("organizationDomainMember")]
        public bool OrganizationDomainMember { get; set; }

        [JsonProperty("emailChangeAllowed")]
        public bool EmailChangeAllowed { get; set; }

        [JsonProperty("passwordSet")]
        public bool PasswordSet { get; set; }

        [JsonProperty("supportExperience")]
        public string SupportExperience { get; set; }

        [JsonProperty("unifiedAdmin")]
        public bool UnifiedAdmin { get; set; }

        [JsonProperty("conflicted")]
        public bool Conflicted { get; set; }

        [JsonProperty("loginOptions")]
        public LoginOptions LoginOptions { get; set; }

        [JsonProperty("socialGraphVisibility")]
        public SocialGraphVisibility SocialGraphVisibility { get; set; }

        [JsonProperty("accounts")]
        public Account[] Accounts { get; set; }
    }

    /// <summary>
    /// Entitlements here belong to one account and are separate from the top-level
    /// MeDto.Entitlements array.
    /// </summary>
    public class Account
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("display")]
        public string Display { get; set; }

        [JsonProperty("entitlements")]
        public string[] Entitlements { get; set; }
    }

    public class LoginOptions
    {
        [JsonProperty("password")]
        public bool Password { get; set; }

        [JsonProperty("saml")]
        public bool Saml { get; set; }

        [JsonProperty("social")]
        public bool Social { get; set; }
    }

    public class SocialGraphVisibility
    {
        [JsonProperty("account")]
        public bool Account { get; set; }

        [JsonProperty("organization")]
        public bool Organization { get; set; }

        [JsonProperty("generic")]
        public bool Generic { get; set; }
    }
}
