/*
 * Maps Simplicate crm person records to address-book records and back, and reduces each person's
 * list of linked organizations to one. Two dictionaries translate between API property paths and
 * address-book field descriptors, and the base class builds requested fields and search filters
 * from the first one. On read, GetAbr picks one linked organization before the generic conversion
 * runs. On write, GetJsonFromAddressBookRecord wraps the single organization back into an array.
 */
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Simplicate.Api
{
  internal class SimplicatePersonRecordType : SimplicateRecordType
  {
    internal static string SingularName => "Person";

    public SimplicatePersonRecordType(SimplicateAddin addin, RelatedDataRecordType[] related) : base(addin, "crm", "person", SingularName, true, related) { }

    internal static string PluralName => SingularName + "s";

    /// <summary>
    /// Keys are API property paths, indexed array elements, or brace templates built from several
    /// properties. The base Fields list is taken from these keys, so each is requested from the
    /// API, and GetFilters turns the keys whose descriptors fit the search kind into q[...]
    /// filters. Company name reads the organization name, which only resolves once GetAbr has
    /// replaced the array with one object.
    /// </summary>
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      { "work_emails[0]",      AddressBookFieldDescriptor.Email            },
      { "work_emails[1]",      Email2           },
      { "work_emails[2]",      Email3           },
      { "phone",               Mobile           },
      { "work_telephone",      AddressBookFieldDescriptor.Phone      },
      { "first_name",          AddressBookFieldDescriptor.FirstName        },
      { "infix",               MiddleName       },
      { "last_name",           AddressBookFieldDescriptor.LastName          },
      { "updated_at",          UpdateDate       },
      { "{first_name} {last_name}",AddressBookFieldDescriptor.ContactName           },
      { "{first_name} {infix} {last_name}", FileAsFirstSpaceLast },
      { "{last_name}, {first_name}", FileAsFirstCommaLast },
      { "job_title",           AddressBookFieldDescriptor.JobTitle         },
      { "work_email",          Work_Email                                  },
      { "work_mobile",         Work_Mobile                                 },
      { "work_phone",          Work_Phone                                  },
      { "work_fax",            AddressBookFieldDescriptor.Fax      },
      { "linkedin_account",    LinkedIn                                    },
      { "facebook_account",    Facebook                                    },
      { "twitter_account",     Twitter                                     },
      { "visit_address.street",AddressBookFieldDescriptor.Street           },
      { "visit_address.street_number",    Street_2                         },
      { "visit_address.city",  AddressBookFieldDescriptor.City             },
      { "visit_address.zipcode",AddressBookFieldDescriptor.PostalCode      },
      { "visit_address.country",   AddressBookFieldDescriptor.Country      },
      { "linked_as_contact_to_organization.name", AddressBookFieldDescriptor.CompanyName },
    };

    /// <summary>
    /// Used for writing. Templates appear as space- or comma-separated property names, and
    /// CompanyName targets the linked organization's organization_id rather than its name.
    /// </summary>
    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
    {
      { AddressBookFieldDescriptor.Email,           "work_emails[0]"        },
      { Email2,          "work_emails[1]"        },
      { Email3,          "work_emails[2]"        },
      { Mobile,          "phone"                 },
      { AddressBookFieldDescriptor.Phone,     "work_telephone"        },
      { AddressBookFieldDescriptor.FirstName,       "first_name"            },
      { MiddleName,      "infix"                 },
      { AddressBookFieldDescriptor.LastName,         "last_name"             },
      { UpdateDate,      "updated_at"            },
      { AddressBookFieldDescriptor.ContactName,          "first_name last_name"  },
      { FileAsFirstSpaceLast,"first_name infix last_name"  },
      { FileAsFirstCommaLast,"last_name, first_name"  },
      { AddressBookFieldDescriptor.JobTitle,        "job_title"             },
      { Work_Email,                                 "work_email"            },
      { Work_Mobile,                                "work_mobile"           },
      { Work_Phone,                                 "work_phone"            },
      { AddressBookFieldDescriptor.Fax,     "work_fax"              },
      { LinkedIn,                                   "linkedin_account"      },
      { Facebook,                                   "facebook_account"      },
      { Twitter,                                    "twitter_account"       },
      { AddressBookFieldDescriptor.Street,          "visit_address.street"  },
      { Street_2,                                   "visit_address.street_number"  },
      { AddressBookFieldDescriptor.City,            "visit_address.city"    },
      { AddressBookFieldDescriptor.PostalCode,      "visit_address.zipcode" },
      { AddressBookFieldDescriptor.Country,         "visit_address.country" },
      { AddressBookFieldDescriptor.CompanyName,     "linked_as_contact_to_organization.organization_id" },
    };

    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
    {
      AddressBookFieldDescriptor.Email, Mobile, AddressBookFieldDescriptor.Phone, AddressBookFieldDescriptor.FirstName, MiddleName, AddressBookFieldDescriptor.LastName,
      UpdateDate, AddressBookFieldDescriptor.ContactName, AddressBookFieldDescriptor.JobTitle, Email2, Email3, AddressBookFieldDescriptor.Address,
      AddressBookFieldDescriptor.Street, Street_2, AddressBookFieldDescriptor.City, AddressBookFieldDescriptor.PostalCode, AddressBookFieldDescriptor.Country,
    };

    public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
    {
      var jsonObject = base.GetJsonFromAddressBookRecord(abr);

      // The base conversion leaves the organization as a single object, so it is wrapped in a
      // one-element array, the reverse of what GetAbr does when reading.
      var linkedOrganization = (JObject)jsonObject["linked_as_contact_to_organization"];
      jsonObject["linked_as_contact_to_organization"] = new JArray(linkedOrganization);

      return jsonObject;
    }

    internal override AddressBookRecord GetAbr(JObject json, SearchParameters searchParameters)
    {
      // Holds the one linked organization that will replace the array; stays null when the person
      // has no links.
      JObject chosenOrganization = null;

      // Each element of the array carries its own work_email and work_mobile, which the loop below
      // compares with the search.
      var linkedOrganizations = json["linked_as_contact_to_organization"].ToObject<JObject[]>();
      foreach (var linkedOrganization in linkedOrganizations)
      {
        // Email is tried first and matches case-insensitively, and only when a search email is
        // set. Because of the else-if, a link whose email matches is never also checked by phone.
        if (searchParameters?.EmailAddress?.Equals((string)linkedOrganization["work_email"], System.StringComparison.OrdinalIgnoreCase) == true)
        {
          if (chosenOrganization == null)
          {
            chosenOrganization = linkedOrganization;
          }
          else
          {
            // A second match renames the link chosen first, which is the one that ends up in the
            // record, and stops the scan. The company name then reads "(multiple organizations)".
            chosenOrganization["name"] = "(multiple organizations)";
            break;
          }
        }
        else if ((searchParameters?.TelephoneNumber != null) && Helpers.UnformatTel((string)linkedOrganization["work_mobile"], true).Contains(searchParameters.TelephoneNumber.SearchDigits))
        {
          // Reached on a phone match: the link's work_mobile, after Helpers.UnformatTel, contains
          // the search digits.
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

      // With no match but at least one link, the first link is used. For example, three links and
      // no hit give the first link renamed "(multiple organizations)", while a lone link keeps its
      // own name.
      if ((linkedOrganizations.Length > 0) && (chosenOrganization == null))
      {
        chosenOrganization = linkedOrganizations[0];
        if (linkedOrganizations.Length > 1)
        {
          chosenOrganization["name"] = "(multiple organizations)";
        }
      }

      // Replaces the array with the chosen object, or with null when there are no links. Any
      // rename above has already changed that element inside json itself.
      json["linked_as_contact_to_organization"] = chosenOrganization;

      return GetAddressBookRecordFromJson(json);
    }
  }
}
