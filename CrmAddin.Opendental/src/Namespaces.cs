// Namespaces that files import without using any type from them (an empty namespace is not visible across assemblies).
namespace IXRIRIX.Common.CrmAddin.Extensions { }
namespace IXRIRIX.Common.Threading.TimeLimited { }
