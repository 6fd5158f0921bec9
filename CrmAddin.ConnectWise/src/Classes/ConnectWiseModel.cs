/*
 * Plain data shapes for companies and contacts. Both inherit an id and address fields from Entity,
 * which also points to a CountryReference. A new Company already has an empty Site, and a new
 * Contact already has an empty communication list.
 */
using System.Collections.Generic;

namespace CrmAddin.ConnectWise.Classes
{
    public class Site
    {
        public string name;
    }

    public class Company : Entity
    {
        public string identifier;
        public string name;
        public Site site = new Site();
        public string phoneNumber;
        public string faxNumber;
        public string website;
    }

    public class CommunicationItemType
    {
        public int id;
    }

    public class CommunicationItem
    {
        public string value;
        /// <summary>
        /// Type is not initialised, so it is null unless set.
        /// </summary>
        public CommunicationItemType type;
    }

    public class Contact : Entity
    {
        public string firstName;
        public string lastName;
        public List<CommunicationItem> communicationItems = new List<CommunicationItem>();
    }

    public class CountryReference
    {
        public string id;
        public string identifier;
        public string name;
    }

    public class Entity
    {
        public int id;
        public string addressLine1;
        public string addressLine2;
        public string city;
        public string state;
        public CountryReference country;
    }
}
