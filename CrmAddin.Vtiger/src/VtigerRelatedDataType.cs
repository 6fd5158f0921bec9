/*
 * Serves as the base for the Vtiger related record types and changes how fields are read from a
 * record's JSON: Icon yields an addin image instead of JSON data, Id gets the type name as a
 * prefix, and any other field whose base read throws yields null.
 */
using System;
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
   abstract class VtigerRelatedDataType : CrmRelatedRecordType
   {
      public virtual string ModuleLabel => Name;

      protected VtigerRelatedDataType(VtigerAddin addin, string id, string name, RelatedDataKind relationKind = RelatedDataKind.Child) : base(addin, id, name, relationKind)
      {
      }

      public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
      {
         if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
         {
            return VtigerAddin.GetImage(Name.Replace(" ", ""), "Addin");
         }
         else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
         {
            // Example: with Name "Quotes" and JSON id 7 this gives "Quotes/7"; an exception from
            // this read is not caught.
            return $"{Name}/{base.GetFieldValue(descriptor, json)}";
         }
         else
         {
            try
            {
               return base.GetFieldValue(descriptor, json);
            }
            catch
            {
               return null;
            }
         }
      }
   }
}
