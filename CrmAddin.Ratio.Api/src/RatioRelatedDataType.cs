/*
 * Base for related-record types read from the service. Subclasses supply the endpoint and request
 * template, while this class adjusts how the image and id fields are read and turns other read
 * failures into null.
 */
using System;
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Ratio.Api
{
    internal abstract class RatioRelatedDataType : CrmRelatedRecordType
    {
        public abstract string Endpoint { get; }
        public abstract string Request { get; }

        public override bool SupportsShow => false;

        protected RatioRelatedDataType(RatioAddin addin, string id, string name, RelatedDataKind relationKind) : base(addin, id, name, relationKind)
        {

        }

        /// <summary>
        /// Image fields return an addin image named after the type with spaces removed, so Rental
        /// Traffic becomes RentalTraffic. Ids are prefixed with the type name, as in Rental
        /// Traffic/4711. Any other field that throws while being read yields null.
        /// </summary>
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Image)
            {
                return RatioAddin.GetImage(Name.Replace(" ", ""));
            }

            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }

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
