using Autofac;
using IXRIRIX.Presentation.X.Platform;
using IXRIRIX.Presentation;
using IXRIRIX.Common.X.Platform;
using IXRIRIX.Presentation.TalraDex.Spi.PageViews;
using IXRIRIX.Presentation.TalraDex.Services;
using IXRIRIX.Presentation.TalraDex.Forward;
using IXRIRIX.Presentation.X.Platform.Mac;
using IXRIRIX.Common.X.Platform.Mac.NetworkReachability;
using MyWebWindow.Mac;

namespace TalraDexMac
{
}
