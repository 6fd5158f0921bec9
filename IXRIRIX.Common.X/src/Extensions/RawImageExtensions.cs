/*
 * Turns a raw image into a buffer image or a data URI, or writes its bytes to the temp folder.
 */
using System.IO;
using MyWebWindow.Misc;
using MyWebWindow.Utils;
using IXRIRIX.Common.Graphics;

using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.X.Extensions
{
	public static class RawImageExtensions
	{
		public static BufferImage ToBufferImage(this RawImage i)
		{
			return new BufferImage(i.Buffer, i.MimeType);
		}

		public static string ToDataUri(this RawImage i)
		{
			return HtmlUtils.ToDataUri(i.Buffer, i.MimeType);
		}

		public static string SaveTemp(this RawImage img, string id)
		{
			// The id is made into a valid file name and given an extension guessed from the MIME
			// type. An existing file at that path is overwritten.
			var f = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(id.MakeValidFileName(), MimeTypeHelper.GuessExtensionByMimeTypes(img.MimeType)));
			File.WriteAllBytes(f, img.Buffer);

			return f;
		}
	}
}
