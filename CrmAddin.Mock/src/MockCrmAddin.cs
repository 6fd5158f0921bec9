/*
 * Base for mock add-ins that supplies record pictures from embedded resources whose names contain
 * ".Thumbnails.". The static constructor collects those names once.
 */
using System.IO;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Mock
{
    public abstract class MockCrmAddin : CrmAddinBase
    {
        internal static readonly string[] Thumbnails;
        private static readonly System.Random Random;

        static MockCrmAddin()
        {
            Random = new System.Random(System.Environment.TickCount);

            var resources = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
            Thumbnails = resources.Where(w => w.Contains(".Thumbnails.")).ToArray();
        }

        protected MockCrmAddin(string id) : base(id)
        {
        }
       
        internal static RawImage GetRandomThumbnail()
        {
            // Every thumbnail is equally likely. With no matching resources, Next(0, 0) returns 0,
            // the index is out of range and the call throws.
            return GetThumbnail(Thumbnails[Random.Next(0, Thumbnails.Length)]);
        }

        internal static RawImage GetThumbnail(string name)
        {
            // The whole resource stream is read into the image, and the MIME type is looked up
            // from the resource name's extension, such as ".png".
            using(var rs = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            return new RawImage(rs.ReadFully(), MimeTypeUtils.GetMimeType(Path.GetExtension(name)));
        }
    }
}
