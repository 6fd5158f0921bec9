/*
 * Turns Act! contacts or companies into address-book records and back, and builds Act! search
 * criteria for them. The constructor converts the configured column mappings into field
 * descriptors and sorts them into phone, name, email, address and other groups. GetRecord reads
 * every descriptor through GetField, which reformats phone values via GetEntityTel. CreateEntity
 * writes a record's fields onto a new Act! entity and saves it. MakeCriteria uses the groups to
 * build one parenthesised OR group per search term, with the groups joined by AND.
 */
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Phones;
using CrmAddin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Act
{
  /// <summary>
  /// Represents a category of entities within Act! e.g. Contacts or Companies.
  /// Responsible for creating and manipulating entities of its record type.
  /// </summary>
  internal class ActEntity : AddressBookRecordType
  {
    private readonly global::Act.Framework.ActFramework _act;
    /// <summary>
    /// Every mapped field in mapping order; records from GetEmptyRecord and GetRecord list their
    /// fields in this order.
    /// </summary>
    private readonly AddressBookFieldDescriptor[] _descriptors;
    /// <summary>
    /// The subsets below are taken from _descriptors once, in the constructor, and decide which
    /// columns each kind of search term is matched against; membership depends on a descriptor's
    /// field type or well-known name.
    /// </summary>
    private readonly AddressBookFieldDescriptor[] _phoneFields;
    private readonly AddressBookFieldDescriptor[] _nameFields;
    private readonly AddressBookFieldDescriptor[] _emailFields;
    private readonly AddressBookFieldDescriptor[] _addressFields;
    private readonly AddressBookFieldDescriptor[] _otherFields;

    internal ActEntity(ActAddin addin, string tableName, string displayName, FieldMap.Mapping[] mappings, params RelatedDataRecordType[] relatedTypes)
      : base(addin, tableName, displayName, addin is IModifyFeature, false, relatedTypes, false)
    {
      _act = addin.Act;

      var allMappings = new List<AddressBookFieldDescriptor>();

      // Mappings with no column name are dropped, so they yield neither a descriptor nor a search
      // column.
      foreach (FieldMap.Mapping mapping in mappings.Where(m => !string.IsNullOrEmpty(m.ColumnName)))
      {
        FieldType type = FieldType.Text;
        // The type name is matched against FieldWellKnownName ignoring case and spaces, e.g. "Job
        // Title" is tried as "JobTitle"; a name that matches nothing becomes Custom and keeps the
        // Text type.
        if (Enum.TryParse(mapping.DescriptorTypeName.Replace(" ", ""), true, out FieldWellKnownName fwkn))
        {
          switch (fwkn)
          {
            case FieldWellKnownName.Phone:
            case FieldWellKnownName.Mobile:
              type = FieldType.Phone;
              break;

            case FieldWellKnownName.Email:
              type = FieldType.Email;
              break;

            // Fax is given the phone type too, so fax columns are reformatted on read and searched
            // by digit pattern like the other phones.
            case FieldWellKnownName.Fax:
              type = FieldType.Phone;
              break;
          }
        }
        else fwkn = FieldWellKnownName.Custom;
        // The upper-cased column name becomes the descriptor id, which later forms the Act! field
        // key and the criteria column lookup.
        AddressBookFieldDescriptor fd = new AddressBookFieldDescriptor(
          mapping.ColumnName.ToUpperInvariant(),
          type,
          fwkn,
          mapping.DescriptorName,
          int.MaxValue);
        allMappings.Add(fd);
      }

      _descriptors = allMappings.ToArray();
      _phoneFields = allMappings.Where(d =>
        d.FieldType == FieldType.Phone).ToArray();
      // CompanyName counts as a name field only in the companies table, so a name search on
      // contacts does not match on the contact's company.
      _nameFields = allMappings.Where(d =>
        Common.Helpers.NameFwkns.Contains(d.WellKnownName) && (Id == ActSettings.CompaniesTableName || d.WellKnownName != FieldWellKnownName.CompanyName)).ToArray();
      _emailFields = allMappings.Where(d =>
        d.FieldType == FieldType.Email).ToArray();
      _addressFields = allMappings.Where(d =>
        Common.Helpers.AddressFwkns.Contains(d.WellKnownName)).ToArray();
      _otherFields = allMappings.Where(d =>
        Common.Helpers.OtherFwkns.Contains(d.WellKnownName)).ToArray();
    }

    /// <summary>
    /// Every field is present with a null value, and the record has no id.
    /// </summary>
    internal AddressBookRecord GetEmptyRecord()
    {
      return new AddressBookRecord(this, null,
        _descriptors.Select(d => new AddressBookField(d, null)).ToArray());
    }

    internal AddressBookRecord GetRecord(MutableEntity entity)
    {
      // The entity id is formatted with the "B" specifier and then prefixed by entity kind, so a
      // contact and a company can never produce the same record id.
      string id = entity.ID.ToString("B");
      MutableEntity.FieldCollection entityFields = null;
      string fullid;
      if (entity is Contact contact)
      {
        entityFields = contact.ContactFields;
        fullid = "p" + id; // unique ID is "p" + ROW_ID for contacts...
      }
      else if (entity is Company company)
      {
        entityFields = company.CompanyFields;
        fullid = "c" + id; // ... and "c" + ROW_ID for companies
      }
      else throw new NotSupportedException();
      var fields = new List<AddressBookField>(
        _descriptors.Select(d => GetField(entity, entityFields, d)));
      return new AddressBookRecord(this, fullid, fields.ToArray());
    }

    private AddressBookField GetField(MutableEntity entity, MutableEntity.FieldCollection fields, AddressBookFieldDescriptor descriptor)
    {
      // Fields are looked up by table-qualified name, e.g. "TBL_CONTACT.BUSINESS_PHONE";
      // Convert.ToString turns a null value into an empty string.
      string value = Convert.ToString(fields[Id + "." + descriptor.Id, true]);
      if (descriptor.FieldType == FieldType.Phone)
        value = GetEntityTel(entity, value);
      return new AddressBookField(descriptor, value);
    }

    /// <summary>
    /// Act! parses the stored text in the context of the entity, and the result is rebuilt as
    /// "+{country code} {raw number}" and parsed again against the add-in's own area to get its
    /// display form. Empty input, a null parse result or any exception returns the text unchanged;
    /// exceptions are logged, so one bad number does not stop a record from loading.
    /// </summary>
    private string GetEntityTel(MutableEntity entity, string tel)
    {
      try
      {
        if (string.IsNullOrEmpty(tel))
          return tel;

        var pn = _act.PhoneManager.GetPhoneNumberFromString(
          tel, entity);
        string prefixedTel = $"+{pn.CountryCode} {pn.RawNumber}";
        var pn2 = AreaProvider.Default.CreateNumber(prefixedTel, ((ActAddin)Addin).MyArea);
        return pn2?.DisplayTel ?? tel;
      }
      catch (Exception e)
      {
        Logger.Exception(e);
        return tel;
      }
    }

    internal MutableEntity CreateEntity(AddressBookRecord record)
    {
      // The entity kind follows the table name: any table other than the contacts table creates a
      // company.
      var contact = Id == ActSettings.ContactsTableName
        ? _act.Contacts.CreateMutableEntity()
        : (MutableEntity)_act.Companies.CreateMutableEntity();

      // Only the first Mobile field is rewritten into a prefixed form before saving, and only when
      // it reads as a valid number. Other phone fields are stored exactly as entered.
      if (record.GetFields(FieldWellKnownName.Mobile).FirstOrDefault() is AddressBookField mobile
        && mobile.Value is string mobileS 
        && !string.IsNullOrEmpty(mobileS))
      {
        var pn = AreaProvider.Default.CreateNumber(mobileS, ((ActAddin)Addin).MyArea);
        // An international number is stored as "+{phone code} {area}{remainder}". A local number
        // is stored as the trunk prefix, then the area code, then the remainder. A value that reads
        // as no valid number has no such parts and is stored as entered.
        mobile.Value = !pn.IsValid ? mobileS : pn.International
          ? $"+{pn.Area?.Country?.PhoneCode} {pn?.Area?.Code}{pn.Remainder}"
          : pn.Area?.Country?.StdAccess + pn.Area?.Code + pn.Remainder;
      }

      // Every field is written, null ones included, under the same table-qualified key that
      // GetField reads.
      foreach (var field in record.Fields)
      {
        contact.Fields[Id + "." + field.Descriptor.Id, true] = field.Value;
      }
      contact.Update();
      return contact;
    }

    internal Criteria[] MakeCriteria(IXRIRIX.Common.Core.SearchParameters search)
    {
      var criteria = new List<Criteria>(0);
      // lastIndex tracks the last clause added so far. When a later group is appended, that
      // clause's operator is switched from Or to And, so groups are ANDed while the clauses inside
      // a group stay ORed. For example, phone fields A and B plus one name term on field N give (A
      // Or B) And (N).
      int lastIndex = -1;

      // Only the area code and remainder are searched; the country code is not part of the
      // pattern.
      string digits = $"{search.TelephoneNumber?.Area?.Code}{search.TelephoneNumber?.Remainder}";
      if (!string.IsNullOrEmpty(digits))
      {
        // A % goes around every digit, e.g. "207" becomes "%2%0%7%", so the digits match in order
        // whatever separators the stored number contains.
        digits = $"%{string.Join("%", digits.ToCharArray())}%";
        var clauses = GetCriteriaForFields(_phoneFields, digits);
        criteria.AddRange(clauses);
        if (lastIndex != -1)
          criteria[lastIndex].LogicalOperator = LogicalOperator.And;
        lastIndex += clauses.Length;
      }

      // Name and place terms are trimmed, blank ones are skipped, and each term gets its own
      // group; unlike Others, they are not wrapped in %.
      foreach (string name in search?.Names.SelectNonEmptyAndTrim())
      {
        var clauses = GetCriteriaForFields(_nameFields, name);
        criteria.AddRange(clauses);
        if (lastIndex != -1)
          criteria[lastIndex].LogicalOperator = LogicalOperator.And;
        lastIndex += clauses.Length;
      }

      foreach (string addr in search?.Places.SelectNonEmptyAndTrim())
      {
        var clauses = GetCriteriaForFields(_addressFields, addr);
        criteria.AddRange(clauses);
        if (lastIndex != -1)
          criteria[lastIndex].LogicalOperator = LogicalOperator.And;
        lastIndex += clauses.Length;
      }

      if (!string.IsNullOrEmpty(search?.EmailAddress))
      {
        var clauses = GetCriteriaForFields(_emailFields, search.EmailAddress);
        criteria.AddRange(clauses);
        if (lastIndex != -1)
          criteria[lastIndex].LogicalOperator = LogicalOperator.And;
        lastIndex += clauses.Length;
      }

      foreach (string oth in search?.Others.SelectNonEmptyAndTrim())
      {
        var clauses = GetCriteriaForFields(_otherFields, $"%{oth}%");
        criteria.AddRange(clauses);
        if (lastIndex != -1)
          criteria[lastIndex].LogicalOperator = LogicalOperator.And;
        lastIndex += clauses.Length;
      }

      // The final clause must not carry a trailing operator. If no criteria were produced at all,
      // the list stays empty and the search leaves this type out.
      if (criteria.Count != 0)
        criteria[criteria.Count - 1].LogicalOperator = LogicalOperator.None;
      return criteria.ToArray();
    }

    private Criteria[] GetCriteriaForFields(IEnumerable<AddressBookFieldDescriptor> fields, string word)
    {
      var list = new List<Criteria>();
      foreach (var field in fields)
      {
        var criterion = MakeCriterion(field.Id, word);
        if (criterion != null)
          list.Add(criterion);
      }
      // Parentheses open on the first clause and close on the last, so the group's OR clauses bind
      // together before the AND between groups; an empty group adds nothing.
      if (0 < list.Count)
      {
        list[0].LeftParentheses = 1;
        list[list.Count - 1].RightParentheses = 1;
      }
      return list.ToArray();
    }

    private Criteria MakeCriterion(string field, string word)
    {
      var col = _act.Lookups.GetCriteriaColumn(Id, field, true);
      // Each criterion starts with Or and no parentheses; a field that Act! lookups cannot resolve
      // for this table gives null and is left out of the group.
      return (col != null) ? new Criteria(LogicalOperator.Or, 0, 0, col, OperatorEnum.Like, word) : null;
    }
  }
}
