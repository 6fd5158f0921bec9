/*
 * Wraps the RawImage's encoded byte buffer in a memory stream and lets NSImage decode it.
 */
using System.IO;
using AppKit;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.Mac.Extensions
{
	public static class RawImageExtensions
	{
		public static NSImage ToNSImage(this RawImage rawImage)
		{
			return NSImage.FromStream(new MemoryStream(rawImage.Buffer));
		}
	}
}
