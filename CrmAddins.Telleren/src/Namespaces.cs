// Namespaces that files import without using any type from them (an empty namespace is not visible across assemblies).
namespace UC.CrmAddin.Default { }
namespace UC.Device.Demo { }
namespace UC.DeviceTestCommon { }
namespace UC.Crm.Interfaces.Setup { }
namespace UC.Crm.Setup { }
namespace IXRIRIX.Presentation.Windows.Tests { }
namespace IXRIRIX.Presentation.Windows.Presenters { }
namespace IXRIRIX.Presentation.Windows.Screens.WorkflowStates { }
namespace IXRIRIX.Presentation.Utilities { }
namespace IXRIRIX.Extensibility.WebServer.Default { }
namespace IXRIRIX.Common.Util { }
namespace IXRIRIX.Common.Storage.Json { }
