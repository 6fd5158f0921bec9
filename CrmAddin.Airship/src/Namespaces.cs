// Namespaces that files import without using any type from them (an empty namespace is not visible across assemblies).
namespace IXRIRIX.Common.Http { }
namespace IXRIRIX.Common.Naming { }

namespace IXRIRIX.Common
{
	// AirshipSettings and AirshipCursor import this class's members (using static) and use none.
	internal static class Util { }
}
