using Autofac;
using CrmAddin.Legacy;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Windows;
using IXRIRIX.Presentation.Windows.Views;
using Shared = TalraDex.Shared.Bootstrapper;

namespace Integrator
{
    // The shared registrations, with the Integrator's own factory, WinForms views, view service and app over them.
    public static class Bootstrapper
    {
        public static IContainer BuildRootContainer() => Shared.BuildRootContainer(root => root.RegisterType<LegacyAddin>().AsSelf());

        public static void RegisterScoped(ContainerBuilder builder)
        {
            Shared.RegisterScoped(builder);
            builder.RegisterType<Factory>().As<IDeviceFactory>().As<IViewFactory>().As<IPresenterFactory>().As<ICrmAddinFactory>().SingleInstance();
            builder.RegisterType<AccessCodeFormView>().AsSelf().Named<IView>("ViewRole.ProductCode").ExternallyOwned();
            builder.RegisterType<LoginView>().AsSelf().Named<IView>("ViewRole.Login").ExternallyOwned();
            builder.RegisterType<ContactFormView>().AsSelf().Named<IView>("ViewRole.CrmContact").ExternallyOwned();
            builder.RegisterType<AddressBookFormView>().AsSelf().Named<IView>("ViewRole.AddressBook").ExternallyOwned();
            builder.RegisterType<CallHistoryFormView>().AsSelf().Named<IView>("ViewRole.CallHistory").ExternallyOwned();
            builder.RegisterType<WindowsViewService>().As<IViewService>().SingleInstance();
            builder.RegisterType<WindowsApp>().AsSelf().As<IWindowsApp>().As<IApplication>().SingleInstance();
        }
    }
}
