/*
 * Turns Act! records linked to a company or contact into arrays of RelatedDataRecord for the
 * add-in. Each concrete type reads a related id whose first character 'c' selects a company lookup
 * (any other character selects a contact), parses the rest as a Guid, and asks the ActFramework
 * taken from the add-in for the linked opportunities, activities, histories, notes, contacts or
 * divisions. At most max items are copied into records with a prefixed key, an icon, a date, a
 * title, a subtitle and, for some kinds, extra named fields. The SupportsShow and
 * SupportsCallActivity flags let each kind state which actions apply to its records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CrmAddin.Common;
using Act.Framework;
using Act.Framework.Contacts;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Logging;
using Company = Act.Framework.Companies.Company;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace CrmAddin.Act
{
  /// <summary>
  /// Base for the Act!-backed kinds; by default records can be shown and cannot start a call
  /// activity, and subclasses override only the flag that differs.
  /// </summary>
  internal abstract class ActRelatedDataRecordType : RelatedDataRecordType
  {
    internal virtual bool SupportsShow => true;
    internal virtual bool SupportsCallActivity => false;
    protected ActRelatedDataRecordType(ActAddin addin, string id, string name, RelatedDataKind relationKind) :
      base(addin, id, name, relationKind)
    { }

    /// <summary>
    /// relatedId must be a one-character prefix followed by a Guid; max caps the result, so zero or
    /// a negative max yields an empty array.
    /// </summary>
    internal abstract RelatedDataRecord[] GetRecords(string relatedId, int max);
  }

  internal class RelatedOpportunity : ActRelatedDataRecordType
  {
    /// <summary>
    /// Loaded once per type and shared by every record it produces.
    /// </summary>
    private static readonly ImageSet Icon= ActAddin.GetImage("Opportunity");
    private readonly ActFramework _act;

    internal override bool SupportsCallActivity => true;
    
    public RelatedOpportunity(ActAddin addin) : base(addin, "TBL_OPPORTUNITY", "Opportunity", RelatedDataKind.Child)
    {
      _act = addin.Act;
    }

    internal override RelatedDataRecord[] GetRecords(string id, int max)
    {
      // An empty id throws here, before any lookup is made.
      var isCompany = id[0] == 'c';
      // Substring(1) drops the prefix; Guid.Parse accepts the braced form, so "c{...}" and
      // "o{...}" style ids both parse.
      var entityId = Guid.Parse(id.Substring(1));
      var opportunities = isCompany
        ? _act.Opportunities.GetOpportunitiesByCompany(entityId)
        : _act.Opportunities.GetOpportunitiesByContact(entityId);
      var results = new List<RelatedDataRecord>();
      // Stops at the smaller of the list count and max; for example, 7 opportunities with max 5
      // give 5 records.
      for (var i = 0; i < opportunities.Count && i < max; i++)
      {
        var result = opportunities[i];

        results.Add(new RelatedDataRecord(
          this,
          $"o{result.ID:B}",
          Icon,
          result.OpenDate, 
          result.Name.OrDefaultIfNullOrEmpty("(unnamed opportunity)"),
          result.Stage.Description,
          new Dictionary<string, object>
          {
            { "Status", result.Status.ToString() },
            { "Product total", result.ProductTotal },
            { "Probability", result.Probability },
            { "Weighted total", result.WeightedTotal }
          }
        ));
      }

      return results.ToArray();
    }
  }

  internal class RelatedActivity : ActRelatedDataRecordType
  {
    private static readonly ImageSet DefaultIcon = ActAddin.GetImage("Activity");
    private readonly ActFramework _act;

    public RelatedActivity(ActAddin addin) : base(addin, "TBL_ACTIVITY", "Activity", RelatedDataKind.Activity)
    {
      _act = addin.Act;
    }

    internal override RelatedDataRecord[] GetRecords(string id, int max)
    {
      var isCompany = id[0] == 'c';
      var entityId = Guid.Parse(id.Substring(1));
      // Each ID lookup is indexed at [0] with no catch, so an id with no matching company or
      // contact throws to the caller.
      var activities = isCompany
        ? _act.Activities.GetActivitiesForCompany(_act.Companies.GetCompaniesByID(null, entityId)[0])
        : _act.Activities.GetActivitiesForContact(_act.Contacts.GetContactsByID(null, entityId)[0]);
      var results = new List<RelatedDataRecord>();
      for (var i = 0; i < activities.Count && i < max; i++)
      {
        var result = activities[i];
        // Uses the activity's own type image, falling back to the shared default icon when
        // conversion fails.
        var icon = GetImageSetFromImage(result.TypeImage);
        // Unlike the other kinds, the key embeds the parent id, for example "c{G1},a{G2}", so it
        // carries both the owner and the activity.
        var key = $"{id},a{result.ActivityId:B}";
        // The boolean results are ignored; only the out values are used, with a placeholder
        // subject and an empty string for null details below.
        CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(result.Regarding, out var regarding);
        CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(result.Details, out var details);

        results.Add(new RelatedDataRecord(
          this,
          key,
          icon,
          result.StartTime,
          regarding.OrDefaultIfNullOrWhiteSpace("(no subject)"),
          details ?? "",
          new Dictionary<string, object>
          {
            { "Type", result.TypeName },
            { "Duration", result.Duration },
            { "End", result.EndTime },
            { "Private", result.IsPrivate },
            { "Location", result.Location },
            { "Priority", result.PriorityName }
          }
        ));
      }

      return results.ToArray();
    }

    /// <summary>
    /// Re-encodes the System.Drawing image as PNG bytes and pairs them with the image's pixel size;
    /// any exception, including one from a null image, is logged and DefaultIcon is returned
    /// instead.
    /// </summary>
    private ImageSet GetImageSetFromImage(System.Drawing.Image image)
    {
      try
      {
        using (var ms = new MemoryStream())
        {
          image.Save(ms, ImageFormat.Png);
          var rimg = new RawImage(ms.ToArray(), "image/png");
          var size = new UcSizeF(image.Width, image.Height);
          return new ImageSet().WithImage(size, rimg);
        }
      }
      catch (Exception ex)
      {
        Logger.Exception(ex);
        return DefaultIcon;
      }
    }
  }
  
  internal class RelatedHistory : ActRelatedDataRecordType
  {
    private static readonly ImageSet Icon = ActAddin.GetImage("History");
    private readonly ActFramework _act;

    /// <summary>
    /// History records offer no show action.
    /// </summary>
    internal override bool SupportsShow => false;

    public RelatedHistory(ActAddin addin) : base(addin, "TBL_HISTORY", "History", RelatedDataKind.Activity)
    {
      _act = addin.Act;
    }

    internal override RelatedDataRecord[] GetRecords(string id, int max)
    {
      var isCompany = id[0] == 'c';
      var entityId = Guid.Parse(id.Substring(1));
      // Histories are fetched for the first company or contact matching the Guid; a missing match
      // throws from the [0] index.
      var histories = isCompany
        ? _act.Histories.GetHistories(null, _act.Companies.GetCompaniesByID(null, entityId)[0])
        : _act.Histories.GetHistories(null, _act.Contacts.GetContactsByID(null, entityId)[0]);
      var results = new List<RelatedDataRecord>();
      for (var i = 0; i < histories.Count && i < max; i++)
      {
        results.Add(GetRecord(histories[i]));
      }

      return results.ToArray();
    }

    /// <summary>
    /// Builds one record per history, keyed "h" plus the braced ID; GetRecords calls it for each
    /// item up to max.
    /// </summary>
    internal RelatedDataRecord GetRecord(global::Act.Framework.Histories.History history)
    {
      CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(history.Regarding, out var regarding);
      CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(history.Details, out var details);
      return new RelatedDataRecord(
        this,
        $"h{history.ID:B}",
        Icon,
        history.StartTime,
        regarding.OrDefaultIfNullOrWhiteSpace("(no subject)"),
        details ?? "",
        new Dictionary<string, object>
        {
          { "Type", history.HistoryType.Name },
          { "Duration", history.Duration },
          { "End", history.EndTime },
          { "Private", history.IsPrivate }
        }
      );
    }
  }
  
  internal class RelatedNote : ActRelatedDataRecordType
  {
    private static readonly ImageSet Icon = ActAddin.GetImage("Note");
    private readonly ActFramework _act;

    /// <summary>
    /// Note records offer no show action.
    /// </summary>
    internal override bool SupportsShow => false;

    public RelatedNote(ActAddin addin) : base(addin, "TBL_NOTE", "Note", RelatedDataKind.Activity)
    { 
      _act = addin.Act;
    }

    internal override RelatedDataRecord[] GetRecords(string id, int max)
    {
      var isCompany = id[0] == 'c';
      var entityId = Guid.Parse(id.Substring(1));
      var notes = isCompany
        ? _act.Notes.GetNotes(null, _act.Companies.GetCompaniesByID(null, entityId)[0])
        : _act.Notes.GetNotes(null, _act.Contacts.GetContactsByID(null, entityId)[0]);
      var results = new List<RelatedDataRecord>();
      for (var i = 0; i < notes.Count && i < max; i++)
      {
        results.Add(GetRecord(notes[i]));
      }

      return results.ToArray();
    }

    /// <summary>
    /// Notes have no subtitle, so an empty string is passed; the note's display date is used as the
    /// record date.
    /// </summary>
    internal RelatedDataRecord GetRecord(global::Act.Framework.Notes.Note note)
    {
      CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(note.NoteText, out var noteText);
      return new RelatedDataRecord(
        this,
        $"n{note.ID:B}",
        Icon,
        note.DisplayDate,
        noteText.OrDefaultIfNullOrWhiteSpace("(empty note)"),
        "",
        new Dictionary<string, object>
        {
          { "Private", note.IsPrivate }
        }
      );
    }
  }
  
  internal class RelatedContact : ActRelatedDataRecordType
  {
    private static readonly ImageSet Icon = ActAddin.GetImage("Contact");
    private readonly ActFramework _act;
    /// <summary>
    /// Set at construction and never changed; it drives both action flags and the key prefix.
    /// </summary>
    private readonly bool _canPop;
    
    internal override bool SupportsCallActivity => _canPop;

    internal override bool SupportsShow => _canPop;

    /// <summary>
    /// The id and kind are fixed, so only name and canPop vary between instances of this type.
    /// </summary>
    public RelatedContact(ActAddin addin, string name, bool canPop) :
      base(addin, "TBL_CONTACT", name, RelatedDataKind.Child)
    {
      _act = addin.Act;
      _canPop = canPop;
    }

    internal override RelatedDataRecord[] GetRecords(string id, int max)
    {
      var isCompany = id[0] == 'c';
      var entityId = Guid.Parse(id.Substring(1));
      // For a company, its static contacts; for a contact, its secondary contacts.
      var contacts = isCompany
        ? _act.Companies.GetCompaniesByID(null, entityId)[0].GetStaticContacts()
        : _act.Contacts.GetSecondaryContacts(null, _act.Contacts.GetContactsByID(null, entityId)[0]);
      var results = new List<RelatedDataRecord>();
      for (var i = 0; i < contacts.Count && i < max; i++)
      {
        var result = contacts[i];
        
        results.Add(new RelatedDataRecord(
          this,
          $"{(_canPop ? 'p' : 's')}{result.ID:B}",
          Icon,
          result.LastModified, 
          result.FullName.OrDefaultIfNullOrWhiteSpace("(unnamed contact)"),
          result.ContactType.ToString()
        ));
      }

      return results.ToArray();
    }
  }

  internal class RelatedDivision : ActRelatedDataRecordType
  {
    private static readonly ImageSet Icon = ActAddin.GetImage("Company");
    private readonly ActFramework _act;

    internal override bool SupportsCallActivity => true;

    public RelatedDivision(ActAddin addin) : base(addin, "TBL_COMPANY", "Division", RelatedDataKind.Child)
    {
      _act = addin.Act;
    }

    internal override RelatedDataRecord[] GetRecords(string id, int max)
    {
      var isCompany = id[0] == 'c';
      var entityId = Guid.Parse(id.Substring(1));
      global::Act.Framework.Companies.CompanyList divisions;
      // Only companies have divisions; a contact id returns an empty array before any lookup is
      // made.
      if (isCompany)
      {
        divisions = _act.Companies.GetSubCompanies(entityId);
      }
      else
      {
        return Array.Empty<RelatedDataRecord>();
      }
      var results = new List<RelatedDataRecord>();
      for (var i = 0; i < divisions.Count && i < max; i++)
      {
        var result = divisions[i];

        results.Add(new RelatedDataRecord(
          this,
          $"c{result.ID:B}",
          Icon,
          result.LastModified, 
          result.Name,
          $"Level {result.HierarchyLevel}"
        ));
      }

      return results.ToArray();
    }
  }
}
