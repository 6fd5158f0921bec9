/*
 * Base classes that map Odoo API resources to CRM entities and address book records. The
 * non-generic OdooModel looks up the field definitions held in AvailableFields, which starts
 * empty, and builds OR-joined search criteria only from fields marked searchable. OdooModel<T>
 * uses the same definitions to pick which fields the client's SearchAndReadAsync reads. It also
 * copies values between entity properties and address book fields by reflection, matching each
 * property name to an Odoo field name. Reads and conversions can only see the fields that
 * AvailableFields holds at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Odoo.JsonRpc;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Odoo.Model
{
    internal abstract class OdooModel : CrmEntityType
    {
        internal abstract string[] SupportedFieldNames { get; }
        protected abstract string PictureFieldName { get; }

        internal abstract void InitializeFields(FieldDef[] availableFields);

        protected FieldDef[] AvailableFields { get; set; } = Array.Empty<FieldDef>();

        public override string ToString() => PluralName;

        protected bool IsFieldSearchable(string fieldName) =>
            AvailableFields.FirstOrDefault(f => f.Name == fieldName)?.Searchable ?? false;

        /// <summary>
        /// Unlike the searchable and required checks, which default to false, an unknown field
        /// counts as read-only, so a name absent from AvailableFields is never treated as writable.
        /// </summary>
        protected bool IsFieldReadOnly(string fieldName) =>
            AvailableFields.FirstOrDefault(f => f.Name == fieldName)?.Readonly ?? true;

        protected bool IsFieldRequired(string fieldName) =>
            AvailableFields.FirstOrDefault(f => f.Name == fieldName)?.Required ?? false;

        protected bool TryAddCriteria(List<Criterion> criteria, string field, string op, string value) =>
            TryAddCriteria(criteria, new[] { field }, op, value);

        /// <summary>
        /// Appends the criteria in prefix form, with each LogicalOr placed before its operands.
        /// With searchable fields a, b and c, the loop adds OR, a, OR, b, c, which reads as a OR (b
        /// OR c). Returns false, leaving criteria unchanged, when no field is searchable.
        /// </summary>
        protected bool TryAddCriteria(List<Criterion> criteria, string[] fields, string op, string value)
        {
            // The first searchable field will start the search, and added with an OR clause for every other searchable field
            var searchCriteria = new List<Criterion>();
            foreach (string f in fields)
                if (IsFieldSearchable(f))
                    searchCriteria.Add(new Comparison(f, op, value));
            switch (searchCriteria.Count)
            {
                case 0:
                    return false;
                default:
                    for (var i = 0; i < searchCriteria.Count; i++) 
                    {
                        // An OR is added before every operand except the last, so n operands get
                        // n-1 ORs; inserting at criteria.Count places it at the end, the same as
                        // Add.
                        if (searchCriteria.Count - i > 1) criteria.Insert(criteria.Count, new LogicalOr());
                        criteria.Add(searchCriteria[i]);
                    }
                    return true;
            }
        }
    }

    /// <summary>
    /// T needs a public parameterless constructor because both CreateEmptyEntity and
    /// CreateEntityFromAbr create instances with new T().
    /// </summary>
    internal abstract class OdooModel<T> : OdooModel where T : CrmEntity, new()
    {
        protected abstract Criterion[] GetSearchCriteria(bool activeOnly, SearchParameters searchParameters);

        public override CrmEntity CreateEmptyEntity() => new T();

        public override Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) =>
            throw new NotImplementedException();

        public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc,
            int start, int count, CancellationToken cancellationToken)
        {
            var odoo = (OdooAddin)addin;

            var criteria = new List<Criterion>();
            if (odoo.Settings.ActiveOnly) criteria.Add(new Comparison("active", "=", true));
            // DateTime.MinValue means no modification filter. Otherwise the time is written in
            // invariant culture as "yyyy-MM-dd HH:mm:ss" and compared strictly after it.
            if (modifiedAfterUtc > DateTime.MinValue)
                criteria.Add(new Comparison("write_date", ">",
                    modifiedAfterUtc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));

            // A count of -1 sends a null limit, so all records from start onward are returned;
            // ordering by "id" keeps start/count paging consistent between calls.
            var entities =
                await odoo.Client.SearchAndReadAsync<T>(ApiResource, criteria.ToArray(),
                        AvailableFields.Select(f => f.Name).ToArray(),
                        start, count == -1 ? (int?)null : count, "id")
                    .ConfigureAwait(false);
            return entities;
        }

        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            var odoo = (OdooAddin)addin;
            
            // The picture field is left out of the read unless the caller asks for pictures.
            var fields = AvailableFields
                .Where(f => searchParameters.WithPictures || PictureFieldName != f.Name)
                .Select(f => f.Name)
                .ToArray();
            var searchCriteria = GetSearchCriteria(odoo.Settings.ActiveOnly, searchParameters);

            // A criteria set containing Comparison.AlwaysFalse ends the search here with an empty
            // result, and no request is made to the server.
            if (searchCriteria.Contains(Comparison.AlwaysFalse))
            {
                Logger.Warning($"Skipping {SingularName} search because there is nothing valid to search for");
                return Enumerable.Empty<T>();
            }

            var entities = await odoo.Client
                .SearchAndReadAsync<T>(ApiResource, GetSearchCriteria(odoo.Settings.ActiveOnly, searchParameters),
                    fields, 0, null, "id")
                .ConfigureAwait(false);
            return entities;
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            T entity = new T();
            entity.SetId(abr.Id);

            // Each address book field is matched to a FieldDef by descriptor Id, and then to the
            // entity property that has the same name as the Odoo field. Fields with no match at
            // either step are logged and skipped.
            PropertyInfo[] entityProperties = entity.GetType().GetProperties();
            foreach (AddressBookField abf in abr.Fields)
            {
                FieldDef field = AvailableFields.FirstOrDefault(f => f.Descriptor?.Id == abf.Descriptor.Id);
                if (field == null)
                {
                    Logger.Warning($"Address Book field '{abf.Descriptor.Name}' is not an available {ApiResource} field");
                    continue;
                }

                PropertyInfo entityProperty = entityProperties.FirstOrDefault(p => p.Name == field.Name);
                if (null == entityProperty)
                {
                    Logger.Warning($"No property for '{field.Name}' field");
                    continue;
                }

                // A missing required value throws and aborts the whole conversion. A failed
                // SetValue, such as a type mismatch, is only logged and leaves that property at
                // its default.
                if (field.Required && abf.Value == null)
                    throw new ArgumentException($"A value for '{abf.Descriptor.Name}' is required");
                try
                {
                    entityProperty.SetValue(entity, abf.Value);
                }
                catch (Exception e)
                {
                    Logger.Error($"Failed to set '{entityProperty.Name}' value. Exception: {e}");
                }
            }
            return entity;
        }

        public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity) =>
            new AddressBookRecord(addin.FindAddressBookRecordTypeById(ApiResource), entity.GetId(),
                GetABFields(entity));

        protected virtual AddressBookField[] GetABFields(CrmEntity entity)
        {
            T specificEntity = entity as T;
            string id = entity.GetId();

            var fields = new List<AddressBookField>();
            // Only fields that have an address book descriptor can appear in the record.
            var availableFields = AvailableFields.Where(f => f.Descriptor != null);

            PropertyInfo[] entityProperties = specificEntity.GetType().GetProperties();
            foreach (FieldDef field in availableFields)
            {
                PropertyInfo entityProperty = entityProperties.FirstOrDefault(p => p.Name == field.Name);
                if (null == entityProperty)
                {
                    Logger.Warning("Field not found: " + field.Name);
                    continue;
                }
                // An empty id marks an entity that is not yet saved; for it, only fields flagged
                // MakeAvailableForCreate are returned.
                if (String.IsNullOrEmpty(id) && !field.MakeAvailableForCreate)
                {
                    Logger.Debug("Field '" + field.Name + "' will not be available for the new " + SingularName);
                    continue;
                }
                try
                {
                    // A getter that throws is logged, and that field is left out of the result
                    // instead of failing the record.
                    var value = entityProperty.GetValue(specificEntity);
                    fields.Add(new AddressBookField(field.Descriptor, value));
                } 
                catch (Exception e)
                {
                    Logger.Error($"Failed to get value of '{field.Name}'. Exception: {e}");
                }
            }
            return fields.ToArray();
        }

        protected void RemoveField(List<AddressBookField> fields, string name)
        {
            // Names not in AvailableFields, or without a descriptor, are ignored. Otherwise the
            // first list entry whose descriptor compares equal with == is removed.
            AddressBookFieldDescriptor abfd = AvailableFields.FirstOrDefault(f => f.Name == name)?.Descriptor;
            if (abfd == null) return;

            AddressBookField field = fields.FirstOrDefault(f => f.Descriptor == abfd);
            if (field != null) fields.Remove(field);
        }

        protected void AddOrUpdateField(List<AddressBookField> fields, string name, object value)
        {
            AddressBookFieldDescriptor abfd = AvailableFields.FirstOrDefault(f => f.Name == name)?.Descriptor;
            if (abfd == null) return;

            AddressBookField field = fields.FirstOrDefault(f => f.Descriptor == abfd);
            // When no entry uses this descriptor yet, one is added with a null value and then
            // assigned below, so the list ends up with a single entry for the field either way.
            if (field == null)
            {
                field = new AddressBookField(abfd, null);
                fields.Add(field);
            }

            field.Value = value;
        }
    }
}
