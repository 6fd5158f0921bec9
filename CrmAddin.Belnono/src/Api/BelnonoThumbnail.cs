/*
 * Thumbnail payload: base64 image text and its MIME type.
 */
namespace CrmAddin.Belnono.Api
{
    public class BelnonoThumbnail
    {
        public string Image { get; set; }
        public string MimeType { get; set; }
    }
}
