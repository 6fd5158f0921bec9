/*
 * Base for related-record types listed under a parent record. It reads each field from an item's
 * JSON with three special cases. Icon fields return an image looked up from the type name without
 * spaces, and Id fields are prefixed with the type name. A property containing braces is filled in
 * as a template from the JSON, and every other field uses the base lookup, with any exception
 * giving null.
 */
using System;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.QuabeRex.Api
{
    internal abstract class QuabeRexRelatedDataType : CrmRelatedRecordType
    {
        protected QuabeRexRelatedDataType(
            QuabeRexAddin addin, 
            string id, 
            string name, 
            RelatedDataKind relationKind) 
            : base(addin, id, name, relationKind)
        {
        }

        /// <summary>
        /// The checks run in order, so an Icon or Id field is never treated as a template even if
        /// its property contains braces.
        /// </summary>
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // The descriptor's property is ignored; "Opportunities" looks up the image
                // "Opportunities".
                var image = QuabeRexAddin.GetImage(Name.Replace(" ", ""));
                return image;
            }

            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // Example: Name "Quotes" and quote_id 5 give "Quotes/5".
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }
                
            // see if descriptor.Property is a format string
            if (descriptor.Property.Contains("{"))
            {
                var format = descriptor.Property;
                // Only whole whitespace-separated words that begin with "{" and end with "}"
                // count, so "{forename} {surname}" yields forename and surname, while a word like
                // "({x})" stays as literal text.
                var placeholdersNoBraces = string.Join(" ", descriptor.Property.Split())
                    .Split()
                    .Where(x => x.StartsWith("{") && x.EndsWith("}"))
                    .Select(x => x.Substring(1, x.Length - 2))
                    .ToList();

                foreach (var ph in placeholdersNoBraces)
                {
                    // A missing property casts to null, and Replace with null removes the
                    // placeholder, so forename "Ann" with no surname gives "Ann ".
                    format = format.Replace("{" + ph + "}", (string)json[ph]);
                }

                return format;
            }

            try
            {
                // Any error in the base lookup gives null instead of failing the whole item.
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                // probably not present in the data
                return null;
            }
        }
    }
}
