// Namespaces that files import without using any type from them (an empty namespace is not visible across assemblies).
namespace IXRIRIX.Common.Consts { }
namespace IXRIRIX.Common.Json { }
namespace IXRIRIX.Common.Language { }
namespace IXRIRIX.Common.VoIP.Services { }
namespace IXRIRIX.Common.Xsi.EventData { }
namespace IXRIRIX.Domain.Content { }
