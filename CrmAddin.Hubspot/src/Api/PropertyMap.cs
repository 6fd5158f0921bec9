using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using CrmAddin.Hubspot.Api.RelatedEntities;
using HubspotSchema = CrmAddin.Hubspot.Api.Types.Property;

namespace CrmAddin.Hubspot.Api
{
	/// <summary>
	/// <para>
	/// Internal class to help map Hubspot properties with the generalized ones in
	/// the address book.
	/// </para>
	/// <para>
	/// Usually this will be a 1-1 mapping, however there are times when this is not
	/// the case. This includes where we need to map multiple hubspot properties to a
	/// single address book one (e.g. when mapping compound address properties) or
	/// providing defaults for when Hubspot's are missing.
	/// </para>
	/// </summary>
	internal class PropertyMap
	{
		private string[] _names;
		internal AddressBookFieldDescriptor Descriptor { get; }
		private int _hash;
		// Names of the properties in Hubspot that this field is taken from. This
		// uses a custom setter to make calculating the hashcode cheaper.
		internal string[] Names
		{
			get => _names;
			private set
			{
				_names = value;
				// Joining allows to match case whereby we need two hubspot properties to populate
				// one field, but GetHashCode only picks the first one for matching. e.g. both
				// first + last names populating the address book Name field.
				_hash = string.Join(",", value ?? Array.Empty<string>()).GetHashCode();
			}
		}
		// Valid values in HubSpot - this should not be used for properties that
		// enumerate Venus-specific values as there's no obvious mapping between them.
		internal string[]? ValidValues { get; }

		/// <summary>
		/// <para>
		/// An internal field is one we use for logic purposes and not something users can edit in
		/// the address book. Only one such field exists: the internal CRM id of the object.
		/// </para>
		/// </summary>
		internal bool IsInternal { get; }

		internal PropertyMap(string name, AddressBookFieldDescriptor descriptor, string[] validValues) : this(name, descriptor)
		{
			ValidValues = validValues;
		}

		internal PropertyMap(string name, AddressBookFieldDescriptor descriptor) : this(new[] { name }, descriptor) { }

		internal PropertyMap(IEnumerable<string> names, AddressBookFieldDescriptor descriptor)
		{
			Names = names.ToArray();
			Descriptor = descriptor;
		}

		internal PropertyMap(string name, AddressBookFieldDescriptor descriptor, bool isInternal) : this(name, descriptor)
		{
			IsInternal = isInternal;
		}

		/// <summary>
		/// Convert retrieved Hubspot properties to an address book property. In most cases
		/// this will just be the first matched property by name, but it may be a
		/// space delimited concatenation of properties.
		/// 
		/// Where we have a field which we only use for logic purposes, we return null when there's
		/// no corresponding property.
		/// </summary>
		internal AddressBookField? GetField(JToken properties)
		{
			// A null token gives an empty value, so an internal field then returns null.
			var value = properties == null
				? ""
				: string.Join(" ", Names.Select(n => (string?)properties.SelectToken(n)));
			return IsInternal && string.IsNullOrEmpty(value)
				? null
				: new AddressBookField(Descriptor, value);
		}

		/// <summary>
		/// This will always return the hash of the first matched property which is not ideal as
		/// we need to be able to match to full names which is two properties. However, this is
		/// better than the default implementation as this is a unique object (always) and thus
		/// this will otherwise be very slow to find matches.
		/// </summary>
		public override int GetHashCode() => _hash;

		/// <summary>
		/// Equal only when the names match in the same order, consistent with the joined-name hash.
		/// </summary>
		public override bool Equals(object? obj)
		{
			return Names != null
				&& obj is PropertyMap other
				&& other.Names != null
			&& Names.SequenceEqual(other.Names);
		}

		internal IEnumerable<JProperty> GetJProperties(IEnumerable<AddressBookField> fields)
		{
			var jProperties = new JProperty[Names.Length];
			var vals = fields.SingleOrDefault(f => f.Descriptor.Id == Descriptor.Id)?.Value as string;
			// Splits into at most Names.Length parts, so extra spaces stay in the last one: "Mary
			// Ann Smith" over two names gives "Mary" and "Ann Smith".
			var vargs = vals?.Split(Space, Names.Length);
			var parts = vargs?.ToArray() ?? Enumerable.Empty<string?>();
			// Pads with nulls so every name gets a property, e.g. "Mary" over two names sends the
			// second as null.
			var newparts = parts.Concat(Enumerable.Repeat((string?)null, Names.Length - parts.Count()));
			var name_values = newparts.ToArray();
			for (int i = 0; i < Names.Length; i++)
			{
				if ((ValidValues?.Length ?? 0) > 0)
				{
					// Values are compared upper-cased, so ValidValues must be upper case; anything
					// not listed is sent as "" rather than passed through.
					name_values[i] = ValidValues.Contains(name_values[i]?.ToUpperInvariant()) ? name_values[i]!.ToUpperInvariant() : "";
				}
				jProperties[i] = new JProperty(Names[i], name_values[i]);
			}
			return jProperties;
		}

		private static readonly char[] Space = new[] { ' ' };

		internal static PropertyMap FromSchema(HubspotSchema property, bool isPrimaryDisplayProperty)
		{
			var hubspotName = property.Name;
			// Phone fields win over the primary display property; otherwise the label becomes the
			// descriptor id.
			var descriptor = property.FieldType == "phonenumber"
				? AddressBookFieldDescriptor.Phone.ButWithName(property.Label)
				: isPrimaryDisplayProperty
				? AddressBookFieldDescriptor.CompanyName.ButWithName(property.Label)
				: new(property.Name, IXRIRIX.Common.CrmAddin.FieldType.Text, FieldWellKnownName.Custom, property.Label);
			return new(hubspotName, descriptor);
		}
	}
	/// <summary>
	/// Represents a HubSpot property that requires additional manipulation to retrieve/set its value on the
	/// related entity.
	/// </summary>
	internal class RelatedProperty
	{
		internal string ApiName { get; set; } // the name of the property in HubSpot
		internal string DisplayName { get; set; } // the name of the property to display on the related entity

		internal RelatedProperty(string property, string display)
		{
			ApiName = property;
			DisplayName = display;
		}
	}
}
