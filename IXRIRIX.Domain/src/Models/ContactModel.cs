/*
 * Flattens any contact into one serializable model. Name and dial fields are taken for every
 * contact, then the concrete contact type decides which extra fields are filled and sets Type.
 * Internal contacts bring directory data, external ones a phone number model and its E164 form,
 * and URI contacts put their Tel into Email. Contacts of any other type keep Type Unknown.
 */
using System;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Domain.Misc;

namespace IXRIRIX.Domain.Models
{
  [Serializable]
  public class ContactModel
  {
    public enum ContactType
    {
      Unknown,
      Internal,
      External,
      Uri
    }

    /// <summary>
    /// Returns null for a null contact, so callers can map optional contacts without checking
    /// first.
    /// </summary>
    public static ContactModel FromContact(Contact contact)
    {
      if (contact == null)
        return null;
      return new ContactModel(contact);
    }

    public ContactType Type { get; set; } = ContactType.Unknown;

    [JsonConstructor]
    private ContactModel()
    {
    }

    public ContactModel(string id)
    {
      this.Id = id;
    }

    private ContactModel(Contact contact)
    {
      // Id falls back to ForeignId when the dial string is null or empty; e.g. a contact with no
      // dial string and foreign id 42 gets Id 42.
      this.Id = contact.DialString.IsNullOrEmpty() ? contact.ForeignId : contact.DialString;
      this.FirstName = contact.FirstName;
      this.LastName = contact.LastName;
      this.DisplayName = contact.DisplayName;
      this.DisplayTel = contact.DisplayTel;
      this.DialString = contact.DialString;
      if (contact is InternalContact ic)
      {
        Mobile = ic.Mobile;
        Department = ic.Department;
        JobTitle = ic.JobTitle;
        Location = ic.Location;
        GroupId = ic.GroupId;
        Ddi = ic.Ddi;
        Email = ic.Email;
        this.InternalContactType = ic.Type;

        Type = ContactType.Internal;
      }
      else if (contact is ExternalContact ec)
      {
        this.Type = ContactType.External;
        // Number and E164 stay null when the external contact has no number.
        this.Number = ec.Number.IfNull(() => (PhoneNumberModel)null, n => new PhoneNumberModel(n));
        E164 = ec.Number?.E164;
      }
      else if (contact is UriContact uc)
      {
        this.Type = ContactType.Uri;
        this.Email = uc.Tel;
      }
    }

    [JsonProperty]
    public string Id { get; private set; }

    [JsonApiIgnore]
    public string Mobile { get; set; }

    [JsonApiIgnore]
    public string Ddi { get; set; }

    [JsonApiIgnore]
    public string JobTitle { get; set; }

    [JsonApiIgnore]
    public string LastName { get; set; }

    [JsonApiIgnore]
    public string FirstName { get; set; }

    [JsonApiIgnore]
    public string Email { get; set; }

    [JsonApiIgnore]
    public string GroupId { get; set; }

    [JsonApiIgnore]
    public PhoneNumberModel Number { get; set; }

    [JsonApiIgnore]
    public string Location { get; set; }

    public string DialString { get; set; }

    public string E164 { get; set; }

    public string Department { get; set; }

    public string DisplayTel { get; set; }

    public string DisplayName { get; set; }

    public InternalContactType InternalContactType { get; set; }

    [JsonIgnore]
    public bool IsInternal => this.Type == ContactType.Internal;

    /// <summary>
    /// Anything not internal, including Unknown and Uri contacts, counts as external.
    /// </summary>
    [JsonIgnore]
    public bool IsExternal => !this.IsInternal;
  }
}
