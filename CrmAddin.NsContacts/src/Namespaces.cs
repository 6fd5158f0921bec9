// Namespaces that files import without using any type from them (an empty namespace is not visible across assemblies).
namespace IXRIRIX.Common.HTTPServer { }
namespace IXRIRIX.Common.Net { }
namespace IXRIRIX.Common.Networking.ServiceApi { }
namespace IXRIRIX.Common.Services { }
