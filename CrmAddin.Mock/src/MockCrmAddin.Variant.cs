/*
 * Base class for mock addins that supplies contact pictures from images embedded in the assembly.
 * The resource names are collected once. GetRandomThumbnail picks one and loads it as a RawImage
 * whose MIME type comes from the file extension.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Mock
{
	//------------------------------------------------------------------------------
	public abstract class MockCrmAddin : CrmAddinBase
	{
		/// <summary>
		/// Filled once, when the type loads, with every manifest resource whose name contains
		/// ".Thumbnails.".
		/// </summary>
		internal static readonly string[] Thumbnails = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(w => w.Contains(".Thumbnails.")).ToArray();
		private static readonly Random Random = new Random(Environment.TickCount);
		//--------------------------------------------------------------------------
		protected MockCrmAddin(string id) : base(id)
		{
			
		}
		//------------------------------------------------------------------------------
		internal static RawImage GetRandomThumbnail()
		{
			// Needs at least one matching resource. With none, Next(0, 0) returns 0 and the index
			// is out of range.
			return GetThumbnail(Thumbnails[Random.Next(0, Thumbnails.Length)]);
		}
		//--------------------------------------------------------------------------
		internal static RawImage GetThumbnail(string name)
		{
			// The stream is disposed after its bytes are read. The extension, such as ".png", is
			// passed to MimeTypeUtils.GetMimeType.
			using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
				return new RawImage(s.ReadFully(), MimeTypeUtils.GetMimeType(Path.GetExtension(name)));
		}
	}
}
