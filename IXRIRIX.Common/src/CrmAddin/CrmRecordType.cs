using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Represents a type of record in a CRM system. For example: Contacts, Accounts, Invoices, etc...
    /// </summary>
    /// <seealso cref="UC.Common.CrmAddin.AddressBookRecordType" />
    public abstract class CrmRecordType : AddressBookRecordType
    {
        /// <summary>
        /// Maps the JSON property names to the descriptors.
        /// </summary>
        protected abstract Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
        /// <summary>
        /// Maps the descriptors to JSON property names.
        /// </summary>
        protected abstract Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
        /// <summary>
        /// An array of <see cref="AddressBookFieldDescriptor">address book field descriptors</see> that are required in order to save a <see cref="AddressBookRecord">record</see> to the CRM system.
        /// </summary>
        protected abstract AddressBookFieldDescriptor[] RequiredDescriptors { get; }

        /// <summary>
        /// Asynchronously searches this instance for records that match the search criteria.
        /// </summary>
        /// <param name="searchParameters">Information about what to look for.</param>
        /// <returns>Matching records.</returns>
        public abstract Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters);

        /// <summary>
        /// Gets a value indicating whether this instance supports the ability to see records of this type in the Contact app.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the ability to see records of this type in the Contact app; otherwise, <c>false</c>.
        /// </value>
        public virtual bool SupportsShowRecord
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance supports the ability to see records of this type in the Contact app in 'Edit Mode'.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the ability to see records of this type in the Contact app in 'Edit Mode'; otherwise, <c>false</c>.
        /// </value>
        public virtual bool SupportsShowRecordInEditMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance should allow <see cref="PhoneActivity">activities</see> to be created for this record type.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports creating <see cref="PhoneActivity">activities</see>; otherwise, <c>false</c>.
        /// </value>
        public virtual bool SupportsCreatePhoneActivity
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicate whether Create Phone Activity should show this record type in Contact app.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports showing this record type after creating the phone activity.
        /// </value>
        public virtual bool SupportsCreatePhoneActivityAndShow
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicate whether Create Phone Activity should show this record type in Contact app in 'Edit Mode'.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports showing this record type after creating the phone activity in 'Edit Mode'.
        /// </value>
        public virtual bool SupportsCreatePhoneActivityAndEdit
        {
            get { return false; }
        }

        /// <summary>
        /// The name of the JSON property that holds the id of the record in the external application/service.
        /// </summary>
        protected virtual string IdProperty
        {
            get { return "id"; }
        }
        /// <summary>
        /// The format of the abr id from the json property id
        /// ABR id is <code>Addin.Id + '#' + IdFormat</code>
        /// </summary>
        protected virtual string IdFormat
        {
            get { return "{0}"; }
        }
        /// <summary>
        /// Indicates whether to include dynamic fields from <see cref="DynamicDescriptorDefinitions"/> in empty AddressBookRecords
        /// </summary>
        protected virtual bool IncludeDynamicFieldsInEmptyRecord
        {
            get { return true; }
        }
        /// <summary>
        /// Additional descriptors required to read the records
        /// </summary>
        /// <remarks>Values of these descriptors are taken from fields declared as dynamic expressions in <see cref="DynamicDescriptorDefinitions"/></remarks>
        protected virtual ConcurrentDictionary<string, AddressBookFieldDescriptor> DynamicDescriptors { get; } = new ConcurrentDictionary<string, AddressBookFieldDescriptor>();
        /// <summary>
        /// Metadata for dynamic descriptors
        /// </summary>
        protected virtual List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CrmRecordType"/> class.
        /// </summary>
        /// <param name="addin">The owning CRM Addin.</param>
        /// <param name="id">The identifier of this instance, must be unique per Addin.</param>
        /// <param name="name">The name of this instance, used to visually display the records.</param>
        /// <param name="canCreate">if set to <c>true</c> this instance indicates it can create records of this type.</param>
        /// <param name="canShowInEditMode">if set to <c>true</c> this instance indicates show records of this type can be shown in edit mode.</param>
        /// <param name="relatedDataRecordTypes">Types of the related records the instances of this type may have,</param>
        /// <param name="isResidential">if set to <c>true</c> indicates the call comes from a residential caller.</param>
        protected CrmRecordType(ICrmAddin addin, string id, string name, bool canCreate = false, bool canShowInEditMode = false, RelatedDataRecordType[] relatedDataRecordTypes = null, bool isResidential = false)
            : base(addin, id, name, canCreate, canShowInEditMode, relatedDataRecordTypes, isResidential)
        {

        }

        /// <summary>
        /// Gets the field value from a given JSON
        /// </summary>
        /// <param name="descriptor">the descriptor of the field we're interested in</param>
        /// <param name="property">The property path to the field we're interested in.</param>
        /// <param name="json">The JSON.</param>
        /// <returns>The property value</returns>
        public virtual object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // A property starting with "{" is a template. Each {path} is replaced by the string at
            // that path, so "{first} {last}" with first "Ann" and no last gives "Ann ". A template
            // therefore yields a string, never null.
            if (property.StartsWith("{"))
            {
                var idTemplate = property;
                return Regex.Replace(
                    idTemplate,
                    "({)(.*?)(})",
                    m =>
                    {
                        return ((string)json.SelectToken(m.Groups[2].Value)) ?? "";
                    });
            }

            // A plain path yields null when the token is absent. A descriptor that carries its own
            // JSON path is read there rather than at the property name.
            return (string)json.SelectToken(descriptor.JsonPath ?? property);
        }


        /// <summary>
        /// Gets the ABR.ID from JSON.
        /// </summary>
        /// <param name="json">The JSON.</param>
        /// <returns>System.String of ABR.id</returns>
        public virtual string GetAbrIdFromJson(JObject json)
        {
            string jsonId = (string)json[IdProperty];
            return jsonId == null ? null : string.Format(IdFormat, jsonId);
        }

        /// <summary>
        /// Gets a JSON property key value pair from abr id to set the abr id/crm record id on update
        /// </summary>
        /// <param name="abr">The ABR.</param>
        public virtual JProperty GetJsonIdFromAbrId(AddressBookRecord abr)
        {
            // Inverse of GetAbrIdFromJson: removes the literal text of IdFormat around {0} from
            // the id. For IdFormat "acc-{0}", the id "acc-42" gives "42". A null id gives a JSON
            // null value.
            var literal = IdFormat.Replace("{0}", "");
            return new JProperty(IdProperty, literal.Length == 0 ? abr.Id?.NullIfEmpty() : abr.Id?.Replace(literal, "").NullIfEmpty());
        }

        /// <summary>
        /// Gets the ABR from JSON.
        /// </summary>
        /// <param name="json">The JSON.</param>
        /// <returns>The AddressBookRecord</returns>
        public virtual AddressBookRecord GetAddressBookRecordFromJson(JObject json)
        {
            List<AddressBookField> fields = new List<AddressBookField>();
            string id = GetAbrIdFromJson(json);
            // Without an id the record is an empty template: every mapped descriptor is present
            // with a null value.
            if (id != null)
            {
                foreach (var propertyName in PropertyToDescriptorMap.Keys)
                {
                    var descriptor = PropertyToDescriptorMap[propertyName];
                    object jtoken = GetFieldValue(descriptor, propertyName, json);
                    // Whitespace-only strings are dropped so they do not show as filled fields.
                    // Other non-null values are kept as they are.
                    if (jtoken is string s)
                    {
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            fields.Add(GetAddressBookField(descriptor, jtoken));
                        }
                    }
                    else if (jtoken != null)
                    {
                        fields.Add(GetAddressBookField(descriptor, jtoken));
                    }
                }

                // Every token matched by the selector becomes one field. Its position is passed to
                // the expressions so ids and values can depend on it.
                foreach (var ddd in DynamicDescriptorDefinitions)
                {
                    // json tokens found by selector
                    var jtokens = json.SelectTokens(ddd.Selector).ToArray();
                    // deduce the output descriptor via the provided expressions
                    for (int i = 0; i < jtokens.Length; i++)
                    {
                        string jId = DynamicDescriptorDefinition.EvaluateExpression(jtokens[i], i, ddd.AbfdIdExpression);
                        // A generated GUID never matches a cached descriptor, so each such token
                        // gets a descriptor of its own.
                        if (string.IsNullOrEmpty(jId))
                        {
                            // when the expression fails to evaluate, fall back to a generated id
                            jId = Guid.NewGuid().ToString();
                            Logger.Warning($"Falling back to {jId} id for dynamic descriptor `{ddd.AbfdIdExpression}` from JSON `{jtokens[i]}`");
                        }

                        // GetOrAdd keeps a single descriptor per id across records and threads, so
                        // the same dynamic field keeps one identity between reads.
                        var descriptor = DynamicDescriptors.GetOrAdd(jId, descriptorId => CreateDynamicDescriptor(descriptorId, ddd.BaseDescriptor));
                        var jToken = DynamicDescriptorDefinition.EvaluateExpression(jtokens[i], i, ddd.AbfValueExpression);
                        switch (jToken)
                        {
                            case string s:
                                {
                                    if (!string.IsNullOrWhiteSpace(s))
                                    {
                                        fields.Add(GetAddressBookField(descriptor, jToken));
                                    }
                                    break;
                                }
                            default:
                                if (jToken != null)
                                {
                                    fields.Add(GetAddressBookField(descriptor, jToken));
                                }

                                break;
                        }
                    }
                }
            }
            else
            {
                // Uses the keys of DescriptorToPropertyMap, not PropertyToDescriptorMap, so only
                // descriptors that can be written back appear.
                fields.AddRange(DescriptorToPropertyMap.Keys.Select(d => new AddressBookField(d, null)));
                if (IncludeDynamicFieldsInEmptyRecord)
                {
                    foreach (var ddd in DynamicDescriptorDefinitions)
                    {
                        // create a descriptor using empty data, just to declare the child descriptor
                        string templateId = DynamicDescriptorDefinition.EvaluateExpression(null, 0, ddd.AbfdIdExpression);
                        var descriptor = DynamicDescriptors.GetOrAdd(templateId, descriptorId => CreateDynamicDescriptor(descriptorId, ddd.BaseDescriptor));
                        fields.Add(new AddressBookField(descriptor, null));
                    }
                }

            }

            return new AddressBookRecord(this, id, fields.ToArray());
        }

        private AddressBookFieldDescriptor CreateDynamicDescriptor(string id, AddressBookFieldDescriptor baseDescriptor)
        {
            // The id must be non-empty because its first character is read. "home-phone" becomes
            // "Home phone".
            string displayName = char.ToUpper(id[0]) + id.Substring(1).ReplaceAll(new[] { "-", "_" }, " ");
            // The descriptor id is prefixed with Addin.Id and '#'. Type, well-known name and
            // ordinal come from the base descriptor.
            return new AddressBookFieldDescriptor(Addin.Id + '#' + id, baseDescriptor.FieldType, baseDescriptor.WellKnownName, displayName, baseDescriptor.Ordinal);
        }

        /// <summary>
        /// Gets the an AddressBookField from a descriptor and the value (field) from ABR JSON
        /// </summary>
        /// <param name="descriptor">the descriptor of the field we're interested in</param>
        /// <param name="value">The value (field) from ABR JSON</param>
        /// <returns>The AddressBookField with that value and descriptor</returns>
        protected virtual AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            return new AddressBookField(descriptor, value);
        }


        /// <summary>
        /// Ensures the required fields are set. This is called before sending the ABR to the CRM system.
        /// </summary>
        /// <param name="abr">The ABR.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if a required field is null, empty, or its an empty enumeration.
        /// </exception>
        public virtual void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            // Required descriptors minus those that have a field with a value, so it names
            // required fields that are absent or hold null or an empty string. Non-required fields
            // pass the filter but cannot affect the result. Whitespace-only strings count as set
            // here, although reading drops them.
            var missingFieldNames = RequiredDescriptors.Except(abr.Fields.Where(f =>
            {
                if (!RequiredDescriptors.Contains(f.Descriptor))
                {
                    return true;
                }

                if (f.Value is string s)
                {
                    return !string.IsNullOrEmpty(s);
                }

                return f.Value != null;
            }).Select(f => f.Descriptor)).Select(d => d.Name);
            // The query is lazy and is evaluated again by Any, Count, First and Join.
            if (!missingFieldNames.Any())
            {
                return;
            }

            if (missingFieldNames.Count() == 1)
            {
                throw new ArgumentException("The " + missingFieldNames.First() + " field requires a value.");
            }

            throw new ArgumentException("The following fields require a value: " + String.Join(", ", missingFieldNames));
        }

        /// <summary>
        /// Gets the JSON that represents a given address book record.  This is used to send data to the CRM system.
        /// </summary>
        /// <param name="abr">The ABR.</param>
        /// <returns>The JObject to send to the CRM system.</returns>
        /// <remarks>
        /// <para>This is used when saving information back to the CRM. It takes the ABR data and turns it into a JSON structure. By default, it respects the Ordinal property of all of the descriptors.</para>
        /// <para>For example, if an ABR has the following fields:</para>
        /// <para>
        /// <code>
        /// new AddressBookRecord(newEmptyContact.RecordType, null, new[]
        /// {
        ///   new AddressBookField(newEmptyContact.DescriptorMapIndexToDescriptor[(int)FieldNamesEnum.PrimaryEmailAddress], address), 
        ///   new AddressBookField(_accountNameDescriptor, accountName), 
        ///   new AddressBookField(_firstNameDescriptor, firstName), 
        ///   new AddressBookField(_paymentTermsDescriptor, paymentTerm), 
        ///   new AddressBookField(_currencyIdDescriptor, currency), 
        ///   new AddressBookField(newEmptyContact.DescriptorMapIndexToDescriptor[(int)FieldNamesEnum.BusinessPhoneNumber], businessPhone)
        /// });
        /// </code>
        /// </para>
        /// <para>And this information is passed to <see cref="GetJsonFromAddressBookRecord">GetJsonFromAddressBookRecord()</see>, it will return the following:</para>
        /// <para>
        /// <code>
        /// {
        ///   "accountname": "Sample Account",
        ///     "telephone1": "5550100",
        ///     "emailaddress1": "someone@example.com",
        ///     "firstname": "Sample",
        ///     "paymenttermscode": 1,
        ///     "transactioncurrencyid": {
        ///     "logicalName": "transactioncurrency",
        ///     "id": "ea81f8e1-9b07-e411-80de-00155d135b05",
        ///     "name": "Euro"
        ///   }
        /// }
        /// </code>
        /// </para>
        /// </remarks>
        public virtual JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var result = new JObject();
            
            var jsonIdGenerated = GetJsonIdFromAbrId(abr);
            // A JSON null id is left out, so records without an id are sent with no id property.
            if (jsonIdGenerated != null && jsonIdGenerated.Value?.Type != JTokenType.Null)
            {
                result.Add(jsonIdGenerated);
            }

            foreach (var field in abr.Fields)
            {
                if (field.Value != null)
                {
                    // Empty strings are skipped, but whitespace-only strings are sent. Fields
                    // whose descriptor has no mapped property are dropped.
                    if (field.Value is string s && string.IsNullOrEmpty(s))
                    {
                        continue;
                    }

                    if (DescriptorToPropertyMap.TryGetValue(field.Descriptor, out var propertyName))
                    {
                        // A dotted name builds nested objects: "a.b.c" gives
                        // {"a":{"b":{"c":value}}}. Names sharing a prefix reuse the same inner
                        // object.
                        if (propertyName.Contains("."))
                        {
                            var parts = propertyName.Split('.');
                            JObject current = result;

                            for (int i = 0; i < parts.Length - 1; i++)
                            {
                                var part = parts.ElementAtOrDefault(i);
                                var nextToken = current[part];
                                if (nextToken == null)
                                {
                                    current.Add(new JProperty(parts.ElementAtOrDefault(i), new JObject()));
                                    nextToken = current[part];
                                }

                                current = (JObject)nextToken;
                            }

                            // JObject.Add throws if the property already exists, so no two fields
                            // may map to the same name.
                            current.Add(new JProperty(parts.ElementAtOrDefault(parts.Length - 1), field.Value));
                        }
                        else
                        {
                            // JObject.Add throws if the property already exists, so no two fields
                            // may map to the same name. A path in bracket form, ['name'], is that one property (as read).
                            var name = propertyName.StartsWith("['") && propertyName.EndsWith("']") ? propertyName.Substring(2, propertyName.Length - 4) : propertyName;
                            result.Add(new JProperty(name, field.Value));
                        }
                    }
                }
            }


            return result;
        }
    }
}
