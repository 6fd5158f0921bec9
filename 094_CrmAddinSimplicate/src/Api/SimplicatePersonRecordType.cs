using System.Collections.Generic;
using System.Linq;
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Simplicate.Api
{
  /// <summary>
  /// Record type for people; on a match it picks which linked organization to show on the contact
  /// record.
  /// </summary>
  internal class SimplicatePersonRecordType : SimplicateRecordType
  {
    internal static string SingularName => "Person";

    internal static string PluralName => SingularName + "s";

    /// <summary>
    /// Keys are property paths into the person JSON, and several hold more than one property joined
    /// by spaces or a comma. This map also feeds the search fields and filters in the base class.
    /// </summary>
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      { "work_emails[0]",      AddressBookFieldDescriptor.Email            },
      { "work_emails[1]",      AddressBookFieldDescriptor.Email2           },
      { "work_emails[2]",      AddressBookFieldDescriptor.Email3           },
      { "work_mobile",         AddressBookFieldDescriptor.Mobile           },
      { "work_telephone",      AddressBookFieldDescriptor.BusinessTel      },
      { "first_name",          AddressBookFieldDescriptor.GivenName        },
      { "infix",               AddressBookFieldDescriptor.MiddleName       },
      { "last_name",           AddressBookFieldDescriptor.Surname          },
      { "updated_at",          AddressBookFieldDescriptor.UpdateDate       },
      { "first_name last_name",AddressBookFieldDescriptor.FileAs           },
      { "first_name infix last_name", AddressBookFieldDescriptor.FileAsFirstSpaceLast },
      { "last_name, first_name", AddressBookFieldDescriptor.FileAsFirstCommaLast },
      { "job_title",           AddressBookFieldDescriptor.JobTitle         },
      { "work_email",          Work_Email                                  },
      { "work_mobile",         Work_Mobile                                 },
      { "work_phone",          Work_Phone                                  },
      { "work_fax",            AddressBookFieldDescriptor.BusinessFax      },
      { "linkedin_account",    LinkedIn                                    },
      { "facebook_account",    Facebook                                    },
      { "twitter_account",     Twitter                                     },
      { "visit_address.street",AddressBookFieldDescriptor.Street           },
      { "visit_address.street_number",    Street_2                         },
      { "visit_address.city",  AddressBookFieldDescriptor.City             },
      { "visit_address.zipcode",AddressBookFieldDescriptor.PostalCode      },
      { "visit_address.country",   AddressBookFieldDescriptor.Country      },
    };

    /// <summary>
    /// The reverse of the map above, used when writing a record back. Keep both maps in step when
    /// adding a field.
    /// </summary>
    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
    {
      { AddressBookFieldDescriptor.Email,           "work_emails[0]"        },
      { AddressBookFieldDescriptor.Email2,          "work_emails[1]"        },
      { AddressBookFieldDescriptor.Email3,          "work_emails[2]"        },
      { AddressBookFieldDescriptor.Mobile,          "work_mobile"           },
      { AddressBookFieldDescriptor.BusinessTel,     "work_telephone"        },
      { AddressBookFieldDescriptor.GivenName,       "first_name"            },
      { AddressBookFieldDescriptor.MiddleName,      "infix"                 },
      { AddressBookFieldDescriptor.Surname,         "last_name"             },
      { AddressBookFieldDescriptor.UpdateDate,      "updated_at"            },
      { AddressBookFieldDescriptor.FileAs,          "first_name last_name"  },
      { AddressBookFieldDescriptor.FileAsFirstSpaceLast,"first_name infix last_name"  },
      { AddressBookFieldDescriptor.FileAsFirstCommaLast,"last_name, first_name"  },
      { AddressBookFieldDescriptor.JobTitle,        "job_title"             },
      { Work_Email,                                 "work_email"            },
      { Work_Mobile,                                "work_mobile"           },
      { Work_Phone,                                 "work_phone"            },
      { AddressBookFieldDescriptor.BusinessFax,     "work_fax"              },
      { LinkedIn,                                   "linkedin_account"      },
      { Facebook,                                   "facebook_account"      },
      { Twitter,                                    "twitter_account"       },
      { AddressBookFieldDescriptor.Street,          "visit_address.street"  },
      { Street_2,                                   "visit_address.street_number"  },
      { AddressBookFieldDescriptor.City,            "visit_address.city"    },
      { AddressBookFieldDescriptor.PostalCode,      "visit_address.zipcode" },
      { AddressBookFieldDescriptor.Country,         "visit_address.country" },
    };

    /// <summary>
    /// BusinessAddress is listed here but has no entry in either map.
    /// </summary>
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
    {
      AddressBookFieldDescriptor.Email, AddressBookFieldDescriptor.Mobile, AddressBookFieldDescriptor.BusinessTel, AddressBookFieldDescriptor.GivenName, AddressBookFieldDescriptor.MiddleName, AddressBookFieldDescriptor.Surname,
      AddressBookFieldDescriptor.UpdateDate, AddressBookFieldDescriptor.FileAs, AddressBookFieldDescriptor.JobTitle, AddressBookFieldDescriptor.Email2, AddressBookFieldDescriptor.Email3, AddressBookFieldDescriptor.BusinessAddress,
      AddressBookFieldDescriptor.Street, Street_2, AddressBookFieldDescriptor.City, AddressBookFieldDescriptor.PostalCode, AddressBookFieldDescriptor.Country,
    };

    /// <summary>
    /// The base builds linked_as_contact_to_organization as a single object, and the service
    /// expects an array, so it is wrapped here.
    /// </summary>
    public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
    {
      var jsonObject = base.GetJsonFromAddressBookRecord(abr);

      var linkedOrganization = (JObject)jsonObject["linked_as_contact_to_organization"];
      jsonObject["linked_as_contact_to_organization"] = new JArray(linkedOrganization);

      return jsonObject;
    }

    /// <summary>
    /// The service returns every linked organization. This reduces them to one object, which is
    /// then mapped like any other property.
    /// </summary>
    internal override AddressBookRecord GetAbr(JObject json, SearchParameters searchParameters)
    {
      JObject chosenOrganization = null;

      // Throws if the person JSON lacks this property, because ToObject is then called on null.
      var linkedOrganizations = json["linked_as_contact_to_organization"].ToObject<JObject[]>();
      foreach (var linkedOrganization in linkedOrganizations)
      {
        // An e-mail match on an organization link wins first, compared without regard to case.
        if (searchParameters?.EmailAddress?.Equals((string)linkedOrganization["work_email"], System.StringComparison.OrdinalIgnoreCase) == true)
        {
          if (chosenOrganization == null)
          {
            chosenOrganization = linkedOrganization;
          }
          else
          {
            // A second match means the person cannot be tied to one organization. The name is
            // overwritten in the JSON and the search stops.
            chosenOrganization["name"] = "(multiple organizations)";
            break;
          }
        }
        else if ((searchParameters?.TelephoneNumber != null) && Helpers.UnformatTel((string)linkedOrganization["work_mobile"], true).Contains(searchParameters.TelephoneNumber.SearchDigits))
        {
          if (chosenOrganization == null)
          {
            chosenOrganization = linkedOrganization;
          }
          else
          {
            chosenOrganization["name"] = "(multiple organizations)";
            break;
          }
        }
      }

      // With no match, the first link is used. If there is more than one link, it is labelled as
      // multiple.
      if ((linkedOrganizations.Length > 0) && (chosenOrganization == null))
      {
        chosenOrganization = linkedOrganizations[0];
        if (linkedOrganizations.Length > 1)
        {
          chosenOrganization["name"] = "(multiple organizations)";
        }
      }

      // With no links this stores null, so the record gets no organization fields.
      json["linked_as_contact_to_organization"] = chosenOrganization;

      return GetAddressBookRecordFromJson(json);
    }
  }
}
