// Stand-in for the Act! SDK framework (Act.Framework.ActFramework): no Act!; logging on to a database path opens an
// in-memory database (ActFramework.Databases, kept per path for the process) of the contacts, companies, notes,
// histories, opportunities and activities it is given; a wrong password is refused as Act! refuses it.
using System;
using System.Collections.Generic;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.Lookups;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Phones;

namespace Act.Framework
{
    public class ActFramework
    {
        public static readonly Dictionary<string, Database> Databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);

        internal Database Db { get; private set; }
        public bool IsLoggedOn => Db != null;
        public string CurrentDatabase { get; private set; }
        public User CurrentUser { get; private set; }
        public LookupManager Lookups { get; }
        public ContactManager Contacts { get; }
        public CompanyManager Companies { get; }
        public NoteManager Notes { get; }
        public HistoryManager Histories { get; }
        public OpportunityManager Opportunities { get; }
        public ActivityManager Activities { get; }
        public PhoneManager PhoneManager { get; } = new PhoneManager();

        public ActFramework()
        {
            Lookups = new LookupManager(this);
            Contacts = new ContactManager(this);
            Companies = new CompanyManager(this);
            Notes = new NoteManager(this);
            Histories = new HistoryManager(this);
            Opportunities = new OpportunityManager(this);
            Activities = new ActivityManager(this);
        }

        public void LogOn(string database, string userName, string password)
        {
            Database db;
            lock (Databases)
            {
                if (!Databases.TryGetValue(database ?? "", out db))
                    throw new InvalidLogonException("The database " + database + " could not be found.");
            }
            if (!db.Users.TryGetValue(userName, out var pw) || pw != password)
                throw new InvalidLogonException("The user name or password is not valid.");
            Db = db;
            CurrentDatabase = database;
            CurrentUser = new User(userName);
        }

        public void LogOff()
        {
            Db = null;
        }
    }

    // One Act! database: its users and the records kept in it.
    public class Database
    {
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        public readonly List<MutableEntities.MutableEntity> Entities = new List<MutableEntities.MutableEntity>();
        public readonly List<Note> Notes = new List<Note>();
        public readonly List<History> Histories = new List<History>();
        public readonly List<Opportunity> Opportunities = new List<Opportunity>();
        public readonly List<Activity> Activities = new List<Activity>();
    }

    public class User
    {
        public User(string name)
        {
            Name = name;
        }

        public Guid ID { get; } = Guid.NewGuid();
        public string Name { get; }

        public override string ToString() => Name;
    }

    public class InvalidLogonException : Exception
    {
        public InvalidLogonException(string message) : base(message) { }
    }
}
