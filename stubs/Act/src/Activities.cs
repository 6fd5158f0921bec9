// Stand-in for the Act! SDK notes, histories, opportunities, activities and phone numbers (Act.Framework.Notes,
// Histories, Opportunities, Activities, Phones): the ones created are kept in the database with the contacts or
// companies they belong to.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Shared.Collections;

namespace Act.Framework.Notes
{
    public enum SystemNoteType { Note, CustomTypeA }

    public class NoteType
    {
        public NoteType(SystemNoteType type)
        {
            Name = type.ToString();
        }

        public string Name { get; }
    }

    public class Note : Entities.Entity
    {
        private readonly ActFramework _act;

        internal Note(ActFramework act)
        {
            _act = act;
        }

        public NoteType NoteType { get; set; }
        public string NoteText { get; set; }
        public DateTime DisplayDate { get; set; }
        public CompanyList CompanyList { get; set; }
        public ContactList ContactList { get; set; }
        public Guid CreateUserID { get; set; }
        public bool IsPrivate { get; set; }

        public void Update()
        {
            lock (_act.Db.Notes)
            {
                if (!_act.Db.Notes.Contains(this))
                    _act.Db.Notes.Add(this);
            }
        }

        internal bool About(Entities.Entity e) =>
            Enumerable.Range(0, ContactList?.Count ?? 0).Any(i => ContactList[i] == e) || Enumerable.Range(0, CompanyList?.Count ?? 0).Any(i => CompanyList[i] == e);
    }

    public class NoteList
    {
        private readonly List<Note> _items;

        internal NoteList(IEnumerable<Note> items)
        {
            _items = items.ToList();
        }

        public int Count => _items.Count;
        public Note this[int index] => _items[index];
    }

    public class NoteManager
    {
        private readonly ActFramework _act;

        internal NoteManager(ActFramework act)
        {
            _act = act;
        }

        public Note CreateNote() => new Note(_act);

        public NoteList GetNotes(SortCriteria[] sort, Contact contact) => new NoteList(_act.Db.Notes.Where(n => n.About(contact)));

        public NoteList GetNotes(SortCriteria[] sort, Company company) => new NoteList(_act.Db.Notes.Where(n => n.About(company)));
    }
}

namespace Act.Framework.Histories
{
    public enum SystemHistoryType { OpenPhoneCallIn, OpenPhoneCallOut }

    public class HistoryType
    {
        public HistoryType(SystemHistoryType type)
        {
            Name = type == SystemHistoryType.OpenPhoneCallIn ? "Call Received" : "Call Made";
        }

        public string Name { get; }
    }

    public class History : Entities.Entity
    {
        internal ContactList Contacts;
        internal CompanyList Companies;

        public HistoryType HistoryType { get; internal set; }
        public string Regarding { get; internal set; }
        public string Details { get; internal set; }
        public DateTime StartTime { get; internal set; }
        public DateTime EndTime { get; internal set; }
        public TimeSpan Duration => EndTime - StartTime;
        public bool IsPrivate { get; internal set; }

        internal bool About(Entities.Entity e) =>
            Enumerable.Range(0, Contacts?.Count ?? 0).Any(i => Contacts[i] == e) || Enumerable.Range(0, Companies?.Count ?? 0).Any(i => Companies[i] == e);
    }

    public class HistoryList
    {
        private readonly List<History> _items;

        internal HistoryList(IEnumerable<History> items)
        {
            _items = items.ToList();
        }

        public int Count => _items.Count;
        public History this[int index] => _items[index];
    }

    public class HistoryManager
    {
        private readonly ActFramework _act;

        internal HistoryManager(ActFramework act)
        {
            _act = act;
        }

        public History CreateHistory(ContactList contacts, object groups, CompanyList companies, Guid activityId, HistoryType type, bool isPrivate,
            DateTime start, DateTime end, string regarding, string details, object opportunities)
        {
            var history = new History { Contacts = contacts, Companies = companies, HistoryType = type, IsPrivate = isPrivate, StartTime = start, EndTime = end, Regarding = regarding, Details = details };
            lock (_act.Db.Histories)
                _act.Db.Histories.Add(history);
            return history;
        }

        public HistoryList GetHistories(SortCriteria[] sort, Contact contact) => new HistoryList(_act.Db.Histories.Where(h => h.About(contact)));

        public HistoryList GetHistories(SortCriteria[] sort, Company company) => new HistoryList(_act.Db.Histories.Where(h => h.About(company)));
    }
}

namespace Act.Framework.Opportunities
{
    public enum OpportunityStatus { Open, Closed }

    public class Stage
    {
        public string Description { get; set; }
    }

    public class Opportunity : MutableEntities.MutableEntity
    {
        internal Opportunity(ActFramework act) : base(act, "TBL_OPPORTUNITY") { }

        public Guid ContactId { get; set; }
        public Guid CompanyId { get; set; }
        public string Name { get; set; }
        public DateTime OpenDate { get; set; }
        public Stage Stage { get; set; } = new Stage();
        public OpportunityStatus Status { get; set; }
        public decimal ProductTotal { get; set; }
        public int Probability { get; set; }
        public decimal WeightedTotal => ProductTotal * Probability / 100;
    }

    public class OpportunityList
    {
        private readonly List<Opportunity> _items;

        internal OpportunityList(IEnumerable<Opportunity> items)
        {
            _items = items.ToList();
        }

        public int Count => _items.Count;
        public Opportunity this[int index] => _items[index];
    }

    public class OpportunityManager
    {
        private readonly ActFramework _act;

        internal OpportunityManager(ActFramework act)
        {
            _act = act;
        }

        // Keeps an opportunity given to the database.
        public Opportunity CreateOpportunity()
        {
            var o = new Opportunity(_act);
            lock (_act.Db.Opportunities)
                _act.Db.Opportunities.Add(o);
            return o;
        }

        public OpportunityList GetOpportunitiesByCompany(Guid id) => new OpportunityList(_act.Db.Opportunities.Where(o => o.CompanyId == id));

        public OpportunityList GetOpportunitiesByContact(Guid id) => new OpportunityList(_act.Db.Opportunities.Where(o => o.ContactId == id));

        public OpportunityList GetOpportunitiesByID(SortCriteria[] sort, params Guid[] ids) => new OpportunityList(_act.Db.Opportunities.Where(o => ids.Contains(o.ID)));
    }
}

namespace Act.Framework.Activities
{
    public class Activity
    {
        public Guid ActivityId { get; } = Guid.NewGuid();
        public Guid ContactId { get; set; }
        public Guid CompanyId { get; set; }
        public string TypeName { get; set; } = "Call";
        public Image TypeImage { get; set; }
        public string Regarding { get; set; }
        public string Details { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan Duration => EndTime - StartTime;
        public bool IsPrivate { get; set; }
        public string Location { get; set; }
        public string PriorityName { get; set; } = "Low";
    }

    public class ActivityList
    {
        private readonly List<Activity> _items;

        internal ActivityList(IEnumerable<Activity> items)
        {
            _items = items.ToList();
        }

        public int Count => _items.Count;
        public Activity this[int index] => _items[index];
    }

    public class ActivityManager
    {
        private readonly ActFramework _act;

        internal ActivityManager(ActFramework act)
        {
            _act = act;
        }

        // Keeps an activity given to the database.
        public void Schedule(Activity activity)
        {
            lock (_act.Db.Activities)
                _act.Db.Activities.Add(activity);
        }

        public ActivityList GetActivitiesForContact(Contact contact) => new ActivityList(_act.Db.Activities.Where(a => a.ContactId == contact.ID));

        public ActivityList GetActivitiesForCompany(Company company) => new ActivityList(_act.Db.Activities.Where(a => a.CompanyId == company.ID));

        public ActivityList GetActivityInstancesByActivityId(Guid id) => new ActivityList(_act.Db.Activities.Where(a => a.ActivityId == id));
    }
}

namespace Act.Framework.Phones
{
    public class PhoneNumber
    {
        public string CountryCode { get; internal set; }
        public string RawNumber { get; internal set; }
    }

    public class PhoneManager
    {
        // "+44 20 7946 0001" -> country 44, raw 2079460001; a number without "+" is taken as a US one (country 1).
        public PhoneNumber GetPhoneNumberFromString(string number, MutableEntities.MutableEntity entity)
        {
            var m = Regex.Match(number ?? "", @"^\s*\+(\d{1,3})[\s\-]*(.*)$");
            return m.Success
                ? new PhoneNumber { CountryCode = m.Groups[1].Value, RawNumber = Regex.Replace(m.Groups[2].Value, @"\D", "") }
                : new PhoneNumber { CountryCode = "1", RawNumber = Regex.Replace(number ?? "", @"\D", "") };
        }
    }
}
