/*
 * Maps SmartOffice XML records to and from AddressBookRecord objects and builds the XML search
 * requests sent to the server. A subclass supplies the record element name (Id), the property maps
 * and the searchable name fields. Fixed fields go through those maps. DynamicDescriptorDefinitions
 * turn repeated child elements (phones, addresses, web addresses) into fields whose descriptors
 * are created on first sight and cached in DynamicDescriptors. CreateSearchRequest builds the
 * request skeleton through AddDescriptorFields; ListAsync and SearchAsync add conditions and post
 * it, and each returned element becomes a record through GetAddressBookRecordFromXml, while
 * GetXmlFromAddressBookRecord goes the other way.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using static IXRIRIX.Common.Extensions.AddressBookFieldDescriptorExtensions;
using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;
using static IXRIRIX.Common.Extensions.StringExtensions;

namespace CrmAddin.SmartOffice.Api
{
	public abstract class SmartOfficeRecordType : AddressBookRecordType
	{
		#region Descriptors Setup
		internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Steet 2");
		internal static AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Steet 3");
		internal static AddressBookFieldDescriptor Street4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Steet 4");
		internal static AddressBookFieldDescriptor MiddleName = AddressBookFieldDescriptorExtensions.ButWithName(AddressBookFieldDescriptor.FirstName, "Middle Name");


		/// <summary>
		/// SearchAsync adds one "contains" condition per entry for each search name, joined by
		/// "or", with "and" after the last entry so the next group is ANDed.
		/// </summary>
		protected abstract string[] SearchableNameFields { get; }
		/// <summary>
		/// When false, ListAsync sends no ModifiedOn condition, so its modifiedSince argument has
		/// no effect.
		/// </summary>
		public virtual bool HasModifiedOnField => true;
		public virtual bool SupportsShowRecord => true;
		public virtual bool SupportsShowRecordInEditMode => false;
		public virtual bool SupportsCreatePhoneActivity => true;
		public virtual bool SupportsCreatePhoneActivityAndShow => true;
		public virtual bool SupportsCreatePhoneActivityAndEdit => false;
		/// <summary>
		/// Decides whether the empty template built by GetAddressBookRecordFromXml also lists a
		/// null field for each dynamic definition.
		/// </summary>
		protected virtual bool IncludeDynamicFieldsInEmptyRecord => true;
		/// <summary>
		/// Record ids are the type Id, a slash and the XML id attribute; for example Id "Contact"
		/// with id="42" gives "Contact/42".
		/// </summary>
		protected string IdFormat => Id + "/{0}";
		protected string IdProperty => "id";

		/// <summary>
		/// Both maps are empty here and are overridden by subclasses: the first drives reading and
		/// the search field list, the second drives the empty template and writing.
		/// </summary>
		protected virtual Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();
		protected virtual Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

		/// <summary>
		/// Selector is an XPath relative to the record element. In the expressions, "@(index)"
		/// becomes the 1-based position of the matched element and "@(path:{X})" becomes the text
		/// of its child X, so the second phone gives id "Phone_2" and a Home address gives
		/// "Address_Home_Line1".
		/// </summary>
		protected virtual List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
		{
			new DynamicDescriptorDefinition()
			{
				// Phone ids are numbered by position, while address and web address ids come from
				// a child value, so two addresses with the same AddressTypeText share one
				// descriptor. WebAddressType 1 is read as email, 0 or 2 as website.
				AbfdIdExpression = "Phone_@(index)",
				AbfValueExpression = "@(path:{Number})",
				Selector = "Phones/Phone",
				BaseDescriptor = AddressBookFieldDescriptor.Phone
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_Line1",
				AbfValueExpression = "@(path:{Line1})",
				Selector = "Addresses/Address",
				BaseDescriptor = AddressBookFieldDescriptor.Street
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_Line2",
				AbfValueExpression = "@(path:{Line2})",
				Selector = "Addresses/Address",
				BaseDescriptor = Street2
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_Line3",
				AbfValueExpression = "@(path:{Line3})",
				Selector = "Addresses/Address",
				BaseDescriptor = Street3
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_Line4",
				AbfValueExpression = "@(path:{Line4})",
				Selector = "Addresses/Address",
				BaseDescriptor = Street4
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_State",
				AbfValueExpression = "@(path:{State})",
				Selector = "Addresses/Address",
				BaseDescriptor = AddressBookFieldDescriptor.State
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_City",
				AbfValueExpression = "@(path:{City})",
				Selector = "Addresses/Address",
				BaseDescriptor = AddressBookFieldDescriptor.City
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_Country",
				AbfValueExpression = "@(path:{Country})",
				Selector = "Addresses/Address",
				BaseDescriptor = AddressBookFieldDescriptor.Country
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(path:{AddressTypeText})_Postal",
				AbfValueExpression = "@(path:{Postal})",
				Selector = "Addresses/Address",
				BaseDescriptor = AddressBookFieldDescriptor.PostalCode
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "EmailAddress_@(path:{WebAddressType})",
				AbfValueExpression = "@(path:{Address})",
				Selector = "WebAddresses/WebAddress[WebAddressType=1]",
				BaseDescriptor = AddressBookFieldDescriptor.Email
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "WebAddress_@(path:{WebAddressType})",
				AbfValueExpression = "@(path:{Address})",
				Selector = "WebAddresses/WebAddress[WebAddressType=0 or WebAddressType=2]",
				BaseDescriptor = AddressBookFieldDescriptor.Website
			}
		};

		/// <summary>
		/// Cache keyed by the evaluated dynamic id; GetOrAdd stores one descriptor per id, so every
		/// record reuses the same descriptor for, say, "Phone_1".
		/// </summary>
		protected virtual ConcurrentDictionary<string, AddressBookFieldDescriptor> DynamicDescriptors { get; } = new ConcurrentDictionary<string, AddressBookFieldDescriptor>();

		/// <summary>
		/// Checked by EnsureRequiredFieldsAreSet before a record is accepted.
		/// </summary>
		protected AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };
		#endregion

		public SmartOfficeRecordType(ICrmAddin addin, string id, string name, bool canCreate = true)
			: base(addin, id, name, canCreate)
		{
		}

		/// <summary>
		/// Fills the record element of a request with empty child elements naming the properties to
		/// return. For each dynamic definition the selector path is created under entity only if
		/// the request holds no match yet; otherwise the existing node is reused, so the address
		/// definitions all add their children to one Addresses/Address element.
		/// </summary>
		internal void AddDescriptorFields(XElement doc, XElement entity)
		{
			foreach (string s in PropertyToDescriptorMap.Keys)
			{
				entity.Add(new XElement(s, ""));
			}

			foreach (DynamicDescriptorDefinition ddd in DynamicDescriptorDefinitions)
			{
				XElement node = entity;
				// The XPath predicate is dropped before building elements, so
				// "WebAddresses/WebAddress[WebAddressType=1]" yields the path WebAddresses,
				// WebAddress.
				string[] pathKeys = ddd.Selector.Contains("[") ? ddd.Selector.Split('[')[0].Split('/') : ddd.Selector.Split('/');
				// The lookup uses the full selector, predicate included, across the whole request.
				if (!doc.XPathSelectElements(".//" + ddd.Selector).Any())
				{
					foreach (string s in pathKeys)
					{
						XElement child = new XElement("" + s + "");
						node.Add(child);
						node = child;
					}
				}
				else
					node = doc.XPathSelectElement(".//" + ddd.Selector);

				// Takes the child named in the id expression, e.g. "AddressTypeText"; it is added
				// only when missing, so the shared address node gets it once. "Phone_@(index)" has
				// no path placeholder, the match fails and nothing is added.
				Match index = Regex.Match(ddd.AbfdIdExpression, @"(@\(path:{)(.*?)(}\))");
				if (!string.IsNullOrEmpty(index?.Groups[2]?.Value))
				{
					if (!node.XPathSelectElements(index?.Groups[2]?.Value).Any())
						node.Add(new XElement(index.Groups[2].Value, ""));
				}

				// The value child, e.g. "Line2", is added without a presence check.
				Match value = Regex.Match(ddd.AbfValueExpression, @"(@\(path:{)(.*?)(}\))");
				if (!string.IsNullOrEmpty(value?.Groups[2]?.Value))
				{
					node.Add(new XElement(value.Groups[2].Value, ""));
				}
			}
		}

		/// <summary>
		/// Builds request/header from the addin settings, then search/object/&lt;Id&gt; with the
		/// field list. Addin must be a SmartOfficeAddin; otherwise the "as" cast yields null and
		/// reading Settings throws.
		/// </summary>
		public XElement CreateSearchRequest()
		{
			XElement request = SmartOfficeXmlHelpers.CreateXRequest((Addin as SmartOfficeAddin).Settings);

			XElement searchNode = new XElement("search");
			request.Add(searchNode);

			XElement objectNode = new XElement("object");
			searchNode.Add(objectNode);
			XElement recordType = new XElement(Id);
			objectNode.Add(recordType);

			AddDescriptorFields(request, recordType);

			return request;
		}

		/// <summary>
		/// Posts one page of records modified after modifiedSince and returns the raw response.
		/// keepsession is added to the header, pagesize is set, and a non-empty searchId is sent as
		/// the searchid attribute, while an empty one sends none.
		/// </summary>
		public async Task<XElement> ListAsync(string searchId, int pageSize, DateTime modifiedSince)
		{
			SmartOfficeAddin addin = Addin as SmartOfficeAddin;
			XElement request = CreateSearchRequest();

			request.Element("header").Add(new XElement("keepsession", "true"));

			XElement xSearch = request.Element("search");
			xSearch.SetAttributeValue("pagesize", Convert.ToString(pageSize));

			if (!string.IsNullOrEmpty(searchId))
				xSearch.SetAttributeValue("searchid", searchId);

			XElement xCondition = new XElement("condition");
			xSearch.Add(xCondition);

			// The timestamp is written with the invariant culture in "yyyy-MM-dd HH:mm:ss" form,
			// independent of the user's locale.
			if (HasModifiedOnField)
				SmartOfficeXmlHelpers.AddCondition(xCondition, "ModifiedOn", "gt", modifiedSince.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

			return await addin.Client.PostAsync("send", request.ToString());
		}

		/// <summary>
		/// Builds a flat condition list: phone number "ends" with the search digits, then per name
		/// an OR over SearchableNameFields, then per place an OR over eight address columns. With
		/// name fields FirstName and LastName, "Ann" yields expr, or, expr, and. Returned records
		/// are kept only if they also pass MatchesSearchParameters locally.
		/// </summary>
		public virtual async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			SmartOfficeAddin addin = Addin as SmartOfficeAddin;
			XElement request = CreateSearchRequest();

			XElement xSearch = request.Element("search");
			XElement xCondition = new XElement("condition");
			xSearch.Add(xCondition);

			// Null when no telephone number was given, which skips the phone condition.
			var number = searchParameters.TelephoneNumber?.SearchDigits;
			var names = searchParameters.Names.SelectNonEmptyAndTrim();
			var places = searchParameters.Places.SelectNonEmptyAndTrim();
			if (!string.IsNullOrEmpty(number))
			{
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Phones.Number", "ends", searchParameters.TelephoneNumber?.SearchDigits, "and");
			}

			foreach (var name in names)
			{
				foreach (var field in SearchableNameFields)
				{
					SmartOfficeXmlHelpers.AddCondition(xCondition, field, "contains", name, (field == SearchableNameFields.Last()) ? "and" : "or");
				}
			}

			// The eight address columns are ORed for each place, and "and" after Postal ANDs the
			// next place.
			foreach (var place in places)
			{
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.Line1", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.Line2", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.Line3", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.Line4", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.State", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.City", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.Country", "contains", place, "or");
				SmartOfficeXmlHelpers.AddCondition(xCondition, "Addresses.Postal", "contains", place, "and");
			}

			// Each group leaves a trailing and/or element; the last one is removed so the
			// condition does not end on an operator. With no criteria the condition stays empty.
			if ((xCondition.Elements().LastOrDefault()?.Name == "and") || (xCondition.Elements().LastOrDefault()?.Name == "or"))
				xCondition.Elements().Last().Remove();

			XElement res = await addin.Client.PostAsync("send", request.ToString());

			using var results = new BlockingCollection<AddressBookRecord>();
			var tasks = new List<Task>();

			// Each element named after this record type under the response's search element is
			// converted and filtered.
			foreach (XElement xItem in res.Element("search").Elements(Id))
			{
				AddressBookRecord abr = GetAddressBookRecordFromXml(xItem);
				if (abr.MatchesSearchParameters(searchParameters))
					results.Add(abr);
			}

			await Task.WhenAll(tasks).ConfigureAwait(false);
			return results.ToArray();
		}

		/// <summary>
		/// Collects the descriptors of fields that are not required, or are required and set; a set
		/// value is a non-null non-string or a non-empty string, so whitespace counts as set.
		/// Except leaves the required descriptors with no such field. One missing name throws a
		/// single-field message; several are joined with ", ".
		/// </summary>
		public virtual void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
		{
			var missingFields = RequiredDescriptors
				.Except(abr.Fields
					.Where(f =>
					{
						if (!RequiredDescriptors.Contains(f.Descriptor))
							return true;
						// field IS one of the required ones.  Only include it if it has a value.
						string valueString = f.Value as string;
						if (valueString == null)
							return f.Value != null;
						return !string.IsNullOrEmpty(valueString);
					})
					.Select(f => f.Descriptor))
				.Select(d => d.Name);

			if (!missingFields.Any())
				return;
			if (missingFields.Count() == 1)
				throw new ArgumentException("The " + missingFields.First() + " field requires a value.");
			throw new ArgumentException("The following fields require a value: " + String.Join(", ", missingFields));
		}

		/// <summary>
		/// Returns null when the element has no id attribute, and that null makes
		/// GetAddressBookRecordFromXml build an empty template.
		/// </summary>
		public virtual string GetAbrIdFromXml(XElement xml)
		{
			string ID_val = xml.GetAttributeValue(IdProperty);

			if (ID_val == null)
				return null;

			return string.Format(IdFormat, ID_val);
		}

		/// <summary>
		/// Default reading is the text of the named child, null when absent; overrides may return
		/// typed values.
		/// </summary>
		public virtual object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, XElement xml)
		{
			return xml.Element(property)?.Value;
		}

		protected virtual AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
		{
			return new AddressBookField(descriptor, value);
		}

		/// <summary>
		/// With an id, fixed fields come from PropertyToDescriptorMap and dynamic fields from each
		/// definition's matched elements, skipping blank values. Without an id, a template with
		/// null-valued fields is returned.
		/// </summary>
		public virtual AddressBookRecord GetAddressBookRecordFromXml(XElement xml)
		{
			var fields = new List<AddressBookField>();
			string id = GetAbrIdFromXml(xml);
			if (id != null)
			{
				// Add all fields we know about
				foreach (string property in PropertyToDescriptorMap.Keys)
				{
					AddressBookFieldDescriptor descriptor = PropertyToDescriptorMap[property];
					object value = GetFieldValue(descriptor, property, xml);
					string sv = value as string;
					// Strings are kept only if not blank; other non-null values are kept as they
					// are.
					if (sv != null)
					{
						if (!string.IsNullOrWhiteSpace(sv))
							fields.Add(GetAddressBookField(descriptor, value));
					}
					else if (value != null)
					{
						fields.Add(GetAddressBookField(descriptor, value));
					}
				}

				// Add dynamic fields (phones, websites, etc)
				foreach (DynamicDescriptorDefinition ddd in DynamicDescriptorDefinitions)
				{
					// Elements are numbered from 0 here, and EvaluateExpressionXml adds 1 for
					// "@(index)".
					XElement[] elements = xml.XPathSelectElements(ddd.Selector).ToArray();
					for (int i = 0; i < elements.Length; i++)
					{
						string dynamicId = EvaluateExpressionXml(elements[i], i, ddd.AbfdIdExpression);
						// If the evaluated id is empty, a random GUID keeps the field distinct,
						// and a warning is logged.
						if (string.IsNullOrEmpty(dynamicId))
						{
							dynamicId = Guid.NewGuid().ToString();
							Logger.Warning($"Falling back to {dynamicId} id for dynamic descriptor `{ddd.AbfdIdExpression}` from XML `{elements[i]}`");
						}
						// Reuses the cached descriptor so the same id maps to one descriptor
						// across all records.
						var descriptor = DynamicDescriptors
											.GetOrAdd(dynamicId,
														(_id =>
														{
															return CreateDynamicDescriptor(_id, ddd.BaseDescriptor);
														})
														);
						string value = EvaluateExpressionXml(elements[i], i, ddd.AbfValueExpression);
						// Only non-blank values become fields, so an empty Line2 adds nothing.
						if (value != null)
						{
							var s = value as string;
							if (!string.IsNullOrWhiteSpace(s))
								fields.Add(GetAddressBookField(descriptor, value));
						}
					}
				}
			}
			else
			{
				// abr with no actual value (for example, new record template)
				fields.AddRange(
						DescriptorToPropertyMap.Keys
							.Select(d => new AddressBookField(d, null))
					);

				// Ids here come from DynamicDescriptorDefinition.EvaluateExpression with no
				// element and index 0, and each gets a null-valued field.
				if (IncludeDynamicFieldsInEmptyRecord)
				{
					// Add fields with null values for all our defined dynamic fields
					foreach (DynamicDescriptorDefinition ddd in DynamicDescriptorDefinitions)
					{
						string dynamicId = DynamicDescriptorDefinition.EvaluateExpression(null, 0, ddd.AbfdIdExpression);
						var descriptor = DynamicDescriptors
											.GetOrAdd(dynamicId,
														(_id =>
														{
															return CreateDynamicDescriptor(_id, ddd.BaseDescriptor);
														})
														);
						fields.Add(new AddressBookField(descriptor, null));

					}
				}
			}

			// For the template case the record id is null.
			return new AddressBookRecord(this, id, fields.ToArray());
		}

		/// <summary>
		/// Writes a record element from the record; mapped fields with non-null, non-empty values
		/// become children, and fields without a property mapping are skipped here.
		/// </summary>
		public virtual XElement GetXmlFromAddressBookRecord(AddressBookRecord abr)
		{
			XElement xmlP = new XElement(Id);
			foreach (AddressBookField f in abr.Fields)
			{
				if (f.Value != null && (!(f.Value is string) || !string.IsNullOrEmpty((string)f.Value)))
				{
					string name;
					if (DescriptorToPropertyMap.TryGetValue(f.Descriptor, out name))
					{
						xmlP.Add(new XElement(name, (string)f.Value));
					}
				}
			}

			// Each non-null phone field becomes a Phone entry with Preferred "1" and PhoneType "2"
			// fixed.
			IEnumerable<AddressBookField> phones = abr.GetFields(FieldWellKnownName.Phone);
			XElement xPhones = new XElement("Phones", "");
			xmlP.Add(xPhones);
			foreach (AddressBookField f in phones)
			{
				if (f.Value != null)
				{
					XElement xPhone = new XElement("Phone", "");
					xPhone.Add(new XElement("Number", (string)f.Value));
					xPhone.Add(new XElement("Preferred", "1"));
					xPhone.Add(new XElement("PhoneType", "2"));
					xPhones.Add(xPhone);
				}
			}

			// A single Address is always written, even when empty. Its values are looked up under
			// ids such as "Address__Line1", where the type segment is empty, and become "" when no
			// matching descriptor or field exists.
			XElement xAddresses = new XElement("Addresses", "");
			xmlP.Add(xAddresses);
			XElement xAddress = new XElement("Address", "");
			xAddress.Add(new XElement("Line1", GetDynamicValue(abr, "Address__Line1")));
			xAddress.Add(new XElement("Line2", GetDynamicValue(abr, "Address__Line2")));
			xAddress.Add(new XElement("Line3", GetDynamicValue(abr, "Address__Line3")));
			xAddress.Add(new XElement("Line4", GetDynamicValue(abr, "Address__Line4")));
			xAddress.Add(new XElement("State", GetDynamicValue(abr, "Address__State")));
			xAddress.Add(new XElement("City", GetDynamicValue(abr, "Address__City")));
			xAddress.Add(new XElement("Country", GetDynamicValue(abr, "Address__Country")));
			xAddress.Add(new XElement("Postal", GetDynamicValue(abr, "Address__Postal")));
			xAddresses.Add(xAddress);


			// Both WebAddress entries are always written, website as type 2 and email as type 1,
			// the same type codes the read selectors use.
			XElement xWebAddresses = new XElement("WebAddresses", "");
			xmlP.Add(xWebAddresses);
			XElement xWebAddress1 = new XElement("WebAddress", "");
			xWebAddress1.Add(new XElement("Address", abr.Website));
			xWebAddress1.Add(new XElement("WebAddressType", "2"));
			xWebAddresses.Add(xWebAddress1);
			XElement xWebAddress2 = new XElement("WebAddress", "");
			xWebAddress2.Add(new XElement("Address", abr.Email));
			xWebAddress2.Add(new XElement("WebAddressType", "1"));
			xWebAddresses.Add(xWebAddress2);

			return xmlP;
		}

		/// <summary>
		/// Finds the cached descriptor for id, then the record's field with that descriptor's Id;
		/// "" if either is missing or the value is null.
		/// </summary>
		private string GetDynamicValue(AddressBookRecord abr, string id)
		{
			if (!DynamicDescriptors.TryGetValue(id, out var customFieldDescriptor))
			{
				return "";
			}

			return (string)abr.Fields.Where(x => x.Descriptor.Id == customFieldDescriptor.Id).FirstOrDefault()?.Value ?? "";
		}

		/// <summary>
		/// The descriptor id is the addin Id, "#", and the dynamic id. The display name upper-cases
		/// the first character and passes "-" and "_" to ReplaceAll with a space. Field type,
		/// well-known name and ordinal are taken from the base descriptor.
		/// </summary>
		private AddressBookFieldDescriptor CreateDynamicDescriptor(string id, AddressBookFieldDescriptor baseDescriptor)
		{
			string name = char.ToUpper(id[0]) + id.Substring(1).ReplaceAll(new[] { "-", "_" }, " ");
			return new AddressBookFieldDescriptor(
								Addin.Id + "#" + id,
								baseDescriptor.FieldType,
								baseDescriptor.WellKnownName,
								name,
								baseDescriptor.Ordinal
							);

		}

		/// <summary>
		/// "@(index)" is replaced first with index + 1, then each "@(path:{X})" with the text of
		/// child X, or "" if X is missing. For example, index 0 and "Phone_@(index)" give
		/// "Phone_1". The lazy ".*?" keeps several placeholders apart.
		/// </summary>
		public static string EvaluateExpressionXml(XElement token, int index, string expression)
		{
			return Regex.Replace(expression.Replace("@(index)", (index + 1).ToString()), @"(@\(path:{)(.*?)(}\))", m => (token.Element(m.Groups[2].Value) != null ? token.Element(m.Groups[2].Value).Value : ""));
		}
	}
}
