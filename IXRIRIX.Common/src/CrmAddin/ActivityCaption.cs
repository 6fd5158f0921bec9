using System;

namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// Represents a Common set of types that are used to manage records with entities
/// that may (further) extended to support CRM scenarios
/// 
/// All CRMs will use Contact, Account/Business, Opportunity, Activity, 
/// although mapping details and richness of data will differ
/// 
/// The core library just describes the types
/// </summary>
[Serializable]
public class ActivityContact
{
    public string DisplayName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Ddi { get; set; }
    public string Department { get; set; }
    public string DialString { get; set; }
    public string DisplayTel { get; set; }
    /// <summary>
    /// All fields are settable strings with no validation, and any of them may be null.
    /// </summary>
    public string GroupId { get; set; }

    /// <summary>
    /// Flags whether this contact is external to the source of details/this activity
    /// </summary>
    public bool IsExternal { get; set; }

    /// <summary>
    /// Flags whether this contact's platform id is in any
    /// activity within the request context
    /// </summary>
    public bool CausedActivity { get; set; }
}

/// <summary>
/// Abstract representation of a diary Activity/Interaction/Action(Whatever the CRM name this as)
/// </summary>
[Serializable]
public abstract class ActivityObject
{
    public ActivityType ActivityType { get; }

    /// <summary>
    /// ActivityType is fixed at construction, so subclasses must pass it in and it cannot change
    /// later.
    /// </summary>
    protected ActivityObject(ActivityType activityType)
    {
        this.ActivityType = activityType;
    }

    /// <summary>
    /// Gets The One Line subject Ala email title
    /// </summary>
    public abstract string Subject { get; }

    /// <summary>
    /// Both Subject and Description are read-only, so each subclass decides how to compute them.
    /// </summary>
    public abstract string Description { get; } // ..who it was sent from

}
