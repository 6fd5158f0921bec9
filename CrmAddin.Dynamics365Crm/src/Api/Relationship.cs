namespace CrmAddin.Dynamics365Crm.Api
{
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Graphics.Primitives;
    using IXRIRIX.Common.Logging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Describes a relationship between two Dynamics 365 entities.
    /// </summary>
    public class Relationship

    {
        #region Instance parameters
        private Dynamics365Addin _addin;
        #endregion

        #region Instance properties
        /// <summary>
        /// Gets the schema name of the referenced entity.
        /// </summary>
        public string ReferencedEntity { get; }

        /// <summary>
        /// Gets the logical name of the primary key field of the referenced entity.
        /// </summary>
        public string ReferencedAttribute { get; }

        /// <summary>
        /// Gets the schema name of the referencing entity.
        /// </summary>
        public string ReferencingEntity { get; }

        /// <summary>
        /// Gets the logical name of the attribute that stores the foreign key.
        /// </summary>
        public  string ReferencingAttribute { get; }

        /// <summary>
        /// Gets the schema name of the relationship.
        /// </summary>
        public string SchemaName { get; }

        /// <summary>
        /// Display name to be presented to the user in UI.
        /// </summary>
        internal string DisplayName { get; }
        internal Dynamics365Addin Addin
        {
            get
            {
                return _addin;
            }

            set
            {
                _addin = value;
                // Setting Addin rebuilds the record type and looks up the referencing entity
                // again. SchemaName, DisplayName and Kind must already be set by then, as they are
                // after construction or deserialization.
                _rdrType = new RelatedDataRecordType(Addin, SchemaName, DisplayName, Kind);
                // Entities from settings take precedence over the add-in defaults. If neither
                // matches, ReferencingEntityObject stays null and GetRelatedDataRecord throws when
                // it reads Attributes.
                ReferencingEntityObject = Addin.Settings.Entities.FirstOrDefault(e => ReferencingEntity == e.LogicalName);
                if (ReferencingEntityObject == null)
                    ReferencingEntityObject = Addin.DefaultEntities.FirstOrDefault(e => ReferencingEntity == e.LogicalName);
            }
        }
        internal string IdAttribute { get; }
        internal string TitleAttribute { get; }
        internal string DescriptionAttribute { get; }
        internal string IconAttribute { get; }
        internal string DateAttribute { get; }
        internal Entity ReferencingEntityObject { get; private set; }
        internal RelatedDataRecordType RdrType => _rdrType;
        internal RelatedDataKind Kind { get; } = RelatedDataKind.Default;
        private RelatedDataRecordType _rdrType = null;

        #endregion

        #region Instance methods

        /// <summary>
        /// Initializes a new instance of the <see cref="Relationship"/> class.
        /// </summary>
        [JsonConstructor]
        public Relationship()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Relationship"/> class.
        /// </summary>
        /// <param name="schemaName">Schema name of the relationship.</param>
        /// <param name="displayName">Display name to be presented to the user in UI.</param>
        /// <param name="referencingEntity">Schema name of entity that stores foreign key.</param>
        /// <param name="referencedEntity">Schema name of referenced entity.</param>
        /// <param name="referencingAttribute">Logical name of the attribute that stores the foreign key.</param>
        /// <param name="referencedAttribute">Logical name of the primary key field of the referenced entity.</param>
        /// <param name="idAttribute">Logical name of the attribute that should be returned as a unique identifier.</param>
        /// <param name="titleAttribute">Logical name of the attribute that should be returned as a title.</param>
        /// <param name="descriptionAttribute">Logical name of the attribute that should be returned as a description.</param>
        /// <param name="dateAttribute">Logical name of the attribute that should be returned as a date.</param>
        /// <param name="iconAttribute">Optional logical name of the attribute that should be returned as an icon.</param>
        /// <param name="kind">Kind of related data.</param>
        internal Relationship(string schemaName, string displayName, string referencingEntity, string referencedEntity,
            string referencingAttribute, string referencedAttribute, string idAttribute, string titleAttribute, string descriptionAttribute,
            string dateAttribute, string iconAttribute = null, RelatedDataKind kind = RelatedDataKind.Default)
        {
            SchemaName = schemaName;
            DisplayName = displayName;
            Kind = kind;
            ReferencingEntity = referencingEntity;
            ReferencedEntity = referencedEntity;
            ReferencedAttribute = referencedAttribute;
            IdAttribute = idAttribute;
            TitleAttribute = titleAttribute;
            DescriptionAttribute = descriptionAttribute;
            IconAttribute = iconAttribute;
            DateAttribute = dateAttribute;
            ReferencingAttribute = referencingAttribute;
        }

        private static T GetAttributeValue<T>(JObject json, string attributeName)
        {
            // The formatted-value annotation is preferred when present, so option sets, lookups
            // and dates return their display text instead of raw codes.
            if (json.ContainsKey(attributeName + "@OData.Community.Display.V1.FormattedValue"))
                return json.Value<T>(attributeName + "@OData.Community.Display.V1.FormattedValue");
            return json.Value<T>(attributeName);
        }
        
        /// <summary>
        /// Creates a new instance of the <see cref="RelatedDataRecord"/> class from the specified JSON object.
        /// </summary>
        /// <param name="json">The JSON object.</param>
        internal RelatedDataRecord GetRelatedDataRecord(JObject json)
        {
            // The icon is resolved first. The result flag is ignored because the image set is
            // always assigned, even when it is empty.
            TryGetIcon(json, out ImageSet icon);
            return new RelatedDataRecord(RdrType,
                (string)json[IdAttribute],
                icon,
                json.Value<DateTime?>(DateAttribute).GetValueOrDefault(),
                GetAttributeValue<string>(json, TitleAttribute) ?? "(no title)",
                GetAttributeValue<string>(json, DescriptionAttribute) ?? "(no description)",
                ReferencingEntityObject.Attributes.ToDictionary(
                    attr => attr.DisplayName?.UserLocalizedLabel?.Label ?? attr.LogicalName,
                    attr =>
                    {
                        // For enum attributes only the formatted label is read, never the raw
                        // value. If the response lacks the annotation, the value becomes null.
                        var v = attr.IsEnum ? json[attr.LogicalName + "@OData.Community.Display.V1.FormattedValue"] : json[attr.LogicalName];
                        if (v == null || v.Type == JTokenType.Null)
                            return null;
                        if ("ImageType".Equals(attr.AttributeTypeName?.Value))
                        {
                            try
                            {
                                // Image attributes arrive as base64. If decoding fails, the raw
                                // string is kept as the value, so callers may receive either a
                                // RawImage or a string.
                                var rawData = Convert.FromBase64String((string)v);
                                return new RawImage(rawData);
                            }
                            catch (Exception)
                            {
                                Logger.Error("Could not create raw image from base64 string.");
                                return (string)v;
                            }
                        }
                       
                        // Other tokens are converted to plain CLR objects, such as strings,
                        // numbers or nested JObjects for complex values.
                        return v.ToObject<object>();
                    }));
        }



        /// <summary>
        /// Icon lookup order: decode the icon attribute as base64 for image attributes, then look
        /// for a resource named after the entity and the value, then one named after the entity
        /// alone.
        /// </summary>
        private bool TryGetIcon(JObject json, out ImageSet imageSet)
        {
            imageSet = ImageSet.Empty();
            var iconAttr = ReferencingEntityObject.Attributes.FirstOrDefault(attr => attr.LogicalName == IconAttribute);
            if (iconAttr != null)
            {
                // Enum icon attributes use their formatted label. That label later forms part of
                // the resource name.
                var iconValue = iconAttr.IsEnum ? (string)json[IconAttribute + "@OData.Community.Display.V1.FormattedValue"] : (string)json[IconAttribute];
                //first try checking base64

                if ("ImageType".Equals(iconAttr.AttributeTypeName.Value) && !string.IsNullOrEmpty(iconValue))
                {
                    try
                    {
                        using (MemoryStream mStrm = new MemoryStream(Convert.FromBase64String(iconValue)))
                        {
                            var img = RawImage.FromStream(mStrm).CreateImage();
                            // The image is registered at its own pixel size.
                            imageSet = imageSet.WithImage(new UcSizeF(img.Width, img.Height), img.ToRawImage());
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Warning("Failed to create image from Base64. Will try to get image resource with value. Error: " +e.Message);
                    }
                }
                //if not base 64
                if (imageSet.Images?.Any() != true)
                {
                    try
                    {
                        // Resource name is the entity's localized display name, a plus sign and
                        // the icon value. This line and the fallback below dereference
                        // DisplayName.UserLocalizedLabel without null checks, so an entity without
                        // a localized label throws here, and that exception is caught.
                        var imgSet = ImageSet.FromResourcesOfCallingAssembly($"{ReferencingEntityObject.DisplayName.UserLocalizedLabel.Label}+{iconValue}");
                      
                        if (imgSet?.Images?.Any() == true)
                        {
                            imageSet = imgSet;
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning("Failed to get image resource with value. Will try to get image resource without value. Error: "+ex.Message);
                    }
                }
            }

            if (imageSet.Images?.Any() != true)
            { 
                // Last fallback, outside any try: if no image was found, the entity's display name
                // alone is used. A failure here propagates to GetRelatedDataRecord.
                imageSet = ImageSet.FromResourcesOfCallingAssembly($"{ReferencingEntityObject.DisplayName.UserLocalizedLabel.Label}");
            }

            // Images is dereferenced without a null check here, although earlier checks allow it
            // to be null.
            return imageSet.Images.Any();
        }
        #endregion
    }
}
