// Namespaces that files import without using any type from them (empty namespaces do not cross assemblies).
namespace IXRIRIX.Common.Core.DependencyInjection { }
namespace IXRIRIX.Presentation.Windows.Actions { }
namespace IXRIRIX.Presentation.Windows.Services { }
namespace IXRIRIX.Presentation.Windows.Smartface { }
