// Namespaces that files import without using any type from them.
namespace IXRIRIX.Common.Crm { }
namespace IXRIRIX.Common.Diagnostics { }
namespace IXRIRIX.Common.Threading { }
