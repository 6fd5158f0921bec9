/*
 * Maps one address-book field to one or more HubSpot property names and converts values in both
 * directions. GetField reads from a JSON properties object, and GetJProperties writes properties
 * back from address-book fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Hubspot
{
    internal class Property
    {
        internal string[] Names { get; }
        internal string[] ValidValues { get; }
        internal bool IsInternal { get; }

        internal Property(string name, AddressBookFieldDescriptor descriptor)
        {
            Names = new[] { name };
            _descriptor = descriptor;
        }

        internal Property(string name, AddressBookFieldDescriptor descriptor, string[] validValues) : this(name, descriptor)
        {
            ValidValues = validValues;
        }

        internal Property(IEnumerable<string> names, AddressBookFieldDescriptor descriptor)
        {
            Names = names.ToArray();
            _descriptor = descriptor;
        }

        internal Property(string name, AddressBookFieldDescriptor descriptor, bool isInternal) : this(name, descriptor)
        {
            IsInternal = isInternal;
        }

        internal AddressBookField GetField(JToken properties)
        {
            // Values of all names are joined with spaces, so firstname Anna and lastname Berg give
            // "Anna Berg"; a missing name adds an empty part, and null properties give "".
            string value = properties == null ? "" : string.Join(" ", Names.Select(n => (string) properties.SelectToken(n)));

            // Internal properties with no value produce no field, so callers get null.
            if (IsInternal && string.IsNullOrEmpty(value))
            {
                return null;
            }

            return new AddressBookField(_descriptor, value);
        }

        internal IEnumerable<JProperty> GetJProperties(IEnumerable<AddressBookField> fields)
        {
            var properties = new JProperty[Names.Length];

            // Splits at most Names.Length ways, so "Anna Maria Berg" over two names gives Anna and
            // "Maria Berg"; no matching field, or a non-string value, gives no values.
            // SingleOrDefault throws if two fields share the descriptor Id.
            string[] values = (fields
                .SingleOrDefault(f => f.Descriptor.Id == _descriptor.Id)?.Value as string)?
                .Split(new[] { ' ' }, Names.Length)
                .ToArray() ?? Enumerable.Empty<string>().ToArray();

            // Pads with nulls so there is one value per name; a lone "Anna" leaves lastname null.
            values = values.Concat(Enumerable.Repeat((string) null, Names.Length - values.Length)).ToArray();


            for (var j = 0; j < Names.Length; j++)
            {
                // With valid values, a listed value is written in upper case ("partner" becomes
                // PARTNER), and anything else, null included, becomes an empty string.
                if ((ValidValues?.Length ?? 0) > 0)
                {
                    if (ValidValues.Contains(values[j]?.ToUpperInvariant()))
                    {
                        values[j] = values[j].ToUpperInvariant();
                    }
                    else
                    {
                        values[j] = "";
                    }
                }

                properties[j] = new JProperty(Names[j], values[j]);
            }
            return properties;
        }

        private readonly AddressBookFieldDescriptor _descriptor;

    }
}
