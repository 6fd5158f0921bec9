// Namespaces that files import without using any type from them.
namespace IXRIRIX.Common.Validation { }
