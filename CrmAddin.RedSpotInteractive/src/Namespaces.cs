// Namespaces that files import without using any type from them.
namespace IXRIRIX.Common.Collections { }
namespace IXRIRIX.Common.Threading { }
namespace IXRIRIX.Domain.Interfaces { }
