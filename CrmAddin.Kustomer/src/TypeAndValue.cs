/*
 * Represents a CRM sub-object such as an email, phone or url. In JSON these appear as an object
 * with a "type" property and a value stored under a kind-specific name, for example {"type":
 * "work", "email": "..."}. Deserialize reads that shape, and SerializeAs writes it.
 */
using CrmAddin.Kustomer.Api.Types;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace CrmAddin.Kustomer
{
    internal class TypeAndValue
    {
        internal string Type { get; set; }
        internal string Value { get; set; }

        internal static TypeAndValue Deserialize(JObject json, string propertyName)
        {
            var type = "";
            // A missing or non-string type becomes "". Otherwise the type is title-cased with the
            // current culture, so "work" becomes "Work".
            if (json.TryGetValue("type", out var jToken) && jToken is { Type: JTokenType.String })
            {
                type = CultureInfo.CurrentCulture.TextInfo.ToTitleCase((string?)jToken ?? "");
            }
            var value = "";
            // A missing or non-string value becomes "", so callers filtering on blank values drop
            // it.
            if (json.TryGetValue(propertyName, out jToken) && jToken is { Type: JTokenType.String })
            {
                value = (string)jToken;
            }
            return new TypeAndValue(type!, value);
        }

        internal JObject SerializeAs(string propertyName) => new(new JProperty("type", Type), new JProperty(propertyName, Value));

        internal TypeAndValue(string type, string value)
        {
            Type = type;
            Value = value;
        }
    }
}
