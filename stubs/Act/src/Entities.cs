// Stand-in for the Act! SDK entities (Act.Framework.Entities, MutableEntities, Contacts, Companies): records whose
// fields are kept by "TABLE.COLUMN" name; Update stores a new record in its database.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Shared.Collections;

namespace Act.Framework.Entities
{
    public abstract class Entity
    {
        public Guid ID { get; } = Guid.NewGuid();
    }
}

namespace Act.Framework.MutableEntities
{
    public abstract class MutableEntity : Entities.Entity
    {
        private readonly ActFramework _act;

        protected MutableEntity(ActFramework act, string table)
        {
            _act = act;
            Fields = new FieldCollection(table);
        }

        public FieldCollection Fields { get; }
        public DateTime LastModified { get; private set; }

        public void Update()
        {
            LastModified = DateTime.UtcNow;
            lock (_act.Db.Entities)
            {
                if (!_act.Db.Entities.Contains(this))
                    _act.Db.Entities.Add(this);
            }
        }

        public class FieldCollection
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            internal FieldCollection(string table)
            {
                Table = table;
            }

            internal string Table { get; }

            public object this[string name, bool isRealName]
            {
                get => _values.TryGetValue(name, out var v) ? v : null;
                set => _values[name] = value;
            }
        }
    }

    public class MutableEntityList
    {
        protected readonly List<MutableEntity> Items;

        internal MutableEntityList(IEnumerable<MutableEntity> items)
        {
            Items = items.ToList();
        }

        public int Count => Items.Count;

        public MutableEntity GetMutableEntity(int index) => Items[index];
    }
}

namespace Act.Framework.Contacts
{
    public enum ContactType { Contact, User }

    public class Contact : MutableEntities.MutableEntity
    {
        internal readonly List<Contact> Secondary = new List<Contact>();

        internal Contact(ActFramework act) : base(act, "TBL_CONTACT") { }

        public FieldCollection ContactFields => Fields;
        public string FullName => Convert.ToString(Fields["TBL_CONTACT.FULLNAME", true]);
        public ContactType ContactType => ContactType.Contact;
    }

    public class ContactList : MutableEntities.MutableEntityList
    {
        internal ContactList(IEnumerable<Contact> items) : base(items) { }

        public Contact this[int index] => (Contact)Items[index];
    }

    public class ContactManager
    {
        private readonly ActFramework _act;

        internal ContactManager(ActFramework act)
        {
            _act = act;
        }

        internal IEnumerable<Contact> All => _act.Db.Entities.OfType<Contact>().ToList();

        public Contact CreateMutableEntity() => new Contact(_act);

        public ContactList GetContacts(SortCriteria[] sort) => new ContactList(All);

        public ContactList GetContactsByID(SortCriteria[] sort, params Guid[] ids) => new ContactList(All.Where(c => ids.Contains(c.ID)));

        public ContactList GetSecondaryContacts(SortCriteria[] sort, Contact contact) => new ContactList(contact.Secondary);
    }
}

namespace Act.Framework.Companies
{
    public class Company : MutableEntities.MutableEntity
    {
        internal readonly List<Contact> Members = new List<Contact>();
        internal readonly List<Company> Divisions = new List<Company>();

        internal Company(ActFramework act) : base(act, "TBL_COMPANY") { }

        public FieldCollection CompanyFields => Fields;
        public string Name => Convert.ToString(Fields["TBL_COMPANY.NAME", true]);
        public int HierarchyLevel { get; private set; }

        public void AddDivision(Company division)
        {
            division.HierarchyLevel = HierarchyLevel + 1;
            Divisions.Add(division);
        }

        public ContactList GetStaticContacts() => new ContactList(Members);

        public void AddContact(Contact contact) => Members.Add(contact);
    }

    public class CompanyList : MutableEntities.MutableEntityList
    {
        internal CompanyList(IEnumerable<Company> items) : base(items) { }

        public Company this[int index] => (Company)Items[index];
    }

    public class CompanyManager
    {
        private readonly ActFramework _act;

        internal CompanyManager(ActFramework act)
        {
            _act = act;
        }

        internal IEnumerable<Company> All => _act.Db.Entities.OfType<Company>().ToList();

        public Company CreateMutableEntity() => new Company(_act);

        public CompanyList GetCompanies(SortCriteria[] sort) => new CompanyList(All);

        public CompanyList GetCompaniesByID(SortCriteria[] sort, params Guid[] ids) => new CompanyList(All.Where(c => ids.Contains(c.ID)));

        public CompanyList GetSubCompanies(Guid id) => new CompanyList(All.Where(c => c.ID == id).SelectMany(c => c.Divisions));
    }
}

namespace Act.Shared.Collections
{
    public class SortCriteria
    {
    }
}
