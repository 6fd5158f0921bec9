// Namespaces that files import without using any type from them.
namespace IXRIRIX.Presentation.X.Models { }
namespace IXRIRIX.Presentation.X.Presenter { }
namespace IXRIRIX.Common.Annotations { }
namespace IXRIRIX.Common.AppCap { }
namespace IXRIRIX.Common.Graphics.Platform { }
namespace IXRIRIX.Common.Presentation.ViewModels.Search { }
namespace IXRIRIX.Common.Resources { }
namespace IXRIRIX.Common.Text.Formatters { }
namespace IXRIRIX.Common.X.Presentation { }
namespace IXRIRIX.Presentation.AddIns { }
namespace IXRIRIX.Presentation.API { }
namespace IXRIRIX.Presentation.Audio { }
namespace IXRIRIX.Presentation.Models { }
namespace IXRIRIX.Presentation.ViewModels.ProductInfo { }
