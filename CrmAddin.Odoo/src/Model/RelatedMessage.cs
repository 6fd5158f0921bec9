/*
 * Holds one Odoo message read from JSON and turns it into a related-data record whose icon is the
 * author's avatar. GetRelatedDataRecord builds the record and asks GetIcon for the picture, which
 * decodes the base64 avatar and measures its size.
 */
using System;
using System.Linq;
using CrmAddin.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Odoo.Model
{
    using System.Drawing;
    using IXRIRIX.Common.Graphics.Primitives;

    [Newtonsoft.Json.JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class RelatedMessage : CrmRelatedEntity
    {
        public System.DateTime Date { get; set; }
        public string AuthorAvatar { get; set; }
        public string EmailFrom { get; set; }
        public long Id { get; set; }
        public string Body { get; set; }
        public string Subject { get; set; }
        public string MessageType { get; set; }

        public override RelatedDataRecord GetRelatedDataRecord(RelatedDataRecordType rdrt)
        {
            // If the body cannot be converted to plain text, the raw Body is shown instead.
            var hasText = HtmlHelper.TryGetTextFromHtml(Body, out var text);
            return new RelatedDataRecord(
                            rdrt,
                            OdooAddin.AssembleId(nameof(RelatedMessage), Id),
                            GetIcon(),
                            Date,
                            Subject,
                            hasText ? text : Body,
                            GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(this))
                            );
        }

        /// <summary>
        /// Returns null for a missing or empty avatar, for zero decoded bytes and for any failure,
        /// which is logged, so a bad avatar never stops the record from being built.
        /// </summary>
        private ImageSet GetIcon()
        {
            try
            {
                if (string.IsNullOrEmpty(AuthorAvatar))
                {
                    return null;
                }

                var bytes = Convert.FromBase64String(AuthorAvatar);
                if (bytes.Length > 0)
                {
                    var image = new RawImage(bytes);
                    // The image is decoded here only to read its width and height for the ImageSet
                    // entry and is disposed right after; the ImageSet keeps the RawImage.
                    using (Image img = image.ToImage())
                    {
                        return ImageSet.Empty()
                                       .WithImage(new UcSizeF(img.Width, img.Height), image);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }

            return null;
        }
    }
}
