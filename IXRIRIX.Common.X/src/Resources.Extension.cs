/*
 * Adds a locator for resources embedded in this assembly under "assets".
 */
using System.Collections.Generic;
using System.Reflection;
using MyWebWindow;

namespace IXRIRIX.Common.X
{
	public static class Resources
	{
		public static void AddToPipeline(List<IResourceLocator> p)
		{
			p.Add(new EmbeddedResourceLocator(typeof(Resources).GetTypeInfo().Assembly, "assets"));
		}
	}
}
