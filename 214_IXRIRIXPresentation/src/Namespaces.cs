// Namespaces that files import without using any type from them.
namespace IXRIRIX.Presentation.Managers { }
namespace IXRIRIX.Presentation.Modules { }
namespace IXRIRIX.Presentation.ViewModels.Addins { }
namespace IXRIRIX.Presentation.ViewModels.AddressBooks { }
namespace IXRIRIX.Presentation.ViewModels.Dialpad { }
namespace IXRIRIX.Presentation.ViewModels.Messaging { }
namespace IXRIRIX.Presentation.ViewPresenters { }
