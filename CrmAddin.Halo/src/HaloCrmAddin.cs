/*
 * Defines three sealed add-in variants, HaloITSM, HaloPSA and HaloCRM, that differ only in their
 * description and image resource prefix. GetImage caches one ImageSet per type key in
 * CachedImages. Each looks up the resource named prefix plus key and falls back to the variant's
 * generic "Addin" image.
 */
using System.Collections.Concurrent;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Extensibility.WebServer;

namespace CrmAddin.Halo
{
	using IXRIRIX.Common.CrmAddin;
	using Api.RecordTypes;
	using Api;

	[CrmAddinDescription(Author = "XYZ", Description = "HaloITSM")]
	public sealed class HaloAddin : HaloAddinBase
	{
		public HaloAddin(string id, IWebServerExtensibility webServer) : base(id, webServer)
		{
		}

		internal override ImageSet GetImage(string type) => CachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly("HaloItsm" + key) ?? ImageSet.FromResourcesOfCallingAssembly("HaloItsmAddin"));

		internal const string AddinDescription = "HaloITSM";

		public override string Description => AddinDescription;
    }

	[CrmAddinDescription(Author = "XYZ", Description = "HaloPSA")]
	public sealed class HaloPsaAddin : HaloAddinBase
	{
		public HaloPsaAddin(string id, IWebServerExtensibility webServer) : base(id, webServer)
		{
		}

		/// <summary>
		/// Example: "Addin" looks up "HaloPsaAddin". Any key without its own resource, such as
		/// "Foo", falls back to that same image.
		/// </summary>
		internal override ImageSet GetImage(string type) => CachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly("HaloPsa" + key) ?? ImageSet.FromResourcesOfCallingAssembly("HaloPsaAddin"));

		internal const string AddinDescription = "HaloPSA";

		public override string Description => AddinDescription;

	}

	[CrmAddinDescription(Author = "XYZ", Description = "HaloCRM")]
	public sealed class HaloCrmAddin : HaloAddinBase
	{
		public HaloCrmAddin(string id, IWebServerExtensibility webServer) : base(id, webServer)
		{
		}

		internal override ImageSet GetImage(string type) => CachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly("HaloCrm" + key) ?? ImageSet.FromResourcesOfCallingAssembly("HaloCrmAddin"));

		internal const string AddinDescription = "HaloCRM";

		public override string Description => AddinDescription;

	}
}
