/*
 * Builds the dependency-injection setup in two layers with Autofac. BuildRootContainer creates a
 * container holding the key-value storage factory, device types keyed by DeviceType, CRM addin
 * types with their info objects, and any registrations the platform callback adds. RegisterScoped
 * only fills a builder the caller passes in: one Factory serving four factory interfaces, views
 * named by role strings, config fragments keyed by fragment type, fragment presenters, addins,
 * managers, providers and services. The view role names here are the same strings
 * AppStarter.PickStartupViewRole returns and Factory.CreateView(role) resolves, so the three must
 * stay in step.
 */
using System;
using Autofac;
using IXRIRIX.AddinHost;
using UC.Cloud.Azure;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Cloud;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.CrmAddin.Persistence;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Storage;
using static IXRIRIX.Common.TypeEnumerator2;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.X.Views;

namespace TalraDex.Shared;

public static class Bootstrapper
{
    public const string LifetimeScope = "integrator";

    /// <summary>
    ///     Allows injecting platform specific implementations.
    /// </summary>
    public static IContainer BuildRootContainer(Action<ContainerBuilder> platformSpecificsFunc = null)
    {
        var builder = new ContainerBuilder();

        // The lambda runs on first resolve, not at registration, so
        // Platform.Current.IntegratorAppDataFolder is read then; SingleInstance makes every
        // consumer in this container share that one factory.
        builder.Register(s => new FileKeyValueStorageFactory(Platform.Current.IntegratorAppDataFolder, null))
            .As<IKeyValueStorageFactory>()
            .SingleInstance();

        // Device types get no lifetime modifier, so Autofac's default gives a new instance on each
        // Factory.CreateDeviceByType call; if two entries share a DeviceType, a single keyed
        // resolve returns the one registered later.
        foreach (var tw in Devices)
        {
            builder.RegisterType(tw.Type).Keyed<IDevice>(tw.DeviceType);
        }

        // Each addin type is registered AsSelf so Factory.CreateCrmAddin can resolve it by
        // concrete type with an "id" argument, and As<ICrmAddin> so it also appears when all
        // ICrmAddin are resolved; the info lambda captures the per-iteration crm, so each
        // registration returns its own addin's Info.
        foreach (var crm in CrmAddins)
        {
            builder.RegisterType(crm.Type).AsSelf().As<ICrmAddin>();

            // Register addin info for the DI
            builder.Register(context => crm.Info).SingleInstance();
        }

        // Allow platform specific things to be injected before we finalize our builder.
        platformSpecificsFunc?.Invoke(builder);

        // The callback runs before Build, so a platform registration for a service already
        // registered above becomes the default, because Autofac picks the last registration.
        return builder.Build();
    }

    /// <summary>
    /// Nothing is built here; the caller owns the builder and decides which container or scope
    /// these registrations go into. Factory is SingleInstance there, so all four factory interfaces
    /// return the same object, bound to the scope it was resolved from.
    /// </summary>
    public static void RegisterScoped(ContainerBuilder builder)
    {
        builder.RegisterType<Factory>()
            .As<IDeviceFactory>()
            .As<IViewFactory>()
            .As<IPresenterFactory>()
            .As<ICrmAddinFactory>()
            .SingleInstance();

        {
            //
            // Startup - Views
            //
            builder.RegisterType<SplashView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".Splash")
                .ExternallyOwned();

            // "ViewRole" + ".ProductCode" yields "ViewRole.ProductCode", the exact value
            // PickStartupViewRole returns while the product code is unknown, so this registration
            // decides which view opens first in that case.
            builder.RegisterType<AccessCodeView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".ProductCode")
                .ExternallyOwned();

            // ExternallyOwned keeps Autofac from disposing these views when their scope ends;
            // whoever holds a view must dispose it. AsSelf additionally lets Factory.CreateView<T>
            // and CreateView(Type) resolve the concrete type.
            builder.RegisterType<LoginView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".Login")
                .ExternallyOwned();

            builder.RegisterType<ConfigView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".Configuration")
                .ExternallyOwned();

            builder.RegisterType<ContactView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".CrmContact")
                .ExternallyOwned();

            builder.RegisterType<AddressBookView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".AddressBook")
                .ExternallyOwned();

            builder.RegisterType<DedupView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".AddressBookDedup")
                .ExternallyOwned();

            builder.RegisterType<CallHistoryView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".CallHistory")
                .ExternallyOwned();

            builder.RegisterType<PresenceView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".Presence")
                .ExternallyOwned();

            builder.RegisterType<AddContactView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".AddContact")
                .ExternallyOwned();

            builder.RegisterType<PeerInfoView>()
                .AsSelf()
                .Named<IView>("ViewRole" + ".PeerInfo")
                .ExternallyOwned();
        }

        //
        // Register config fragments keyed by their fragment type
        //
        foreach (var tw in ConfigFragments)
        {
            // The key is a ConfigFragmentType value, and Factory.CreateConfigFragment resolves
            // with that same value, so key type and value must match exactly or the resolve fails.
            builder.RegisterType(tw.Type).Keyed<IFragment>(tw.FragmentDescription.FragmentType);
        }

        //
        // ViewPresenter
        //
        builder.RegisterType<ViewPresenter>().As<IViewPresenter>();

        //
        // Register all the fragment presenters in UC.Presentation.
        //

        builder.RegisterAssemblyTypes(typeof(Stub).Assembly)
            .Where(t => typeof(IFragmentPresenter).IsAssignableFrom(t));

        //
        // Register addins from assembly enumerators
        //
        foreach (var aw in Addins)
        {
            // Addins are exposed only as IAddin, so they are reachable by resolving IAddin or a
            // collection of them, not by their concrete type.
            builder.RegisterType(aw.Type).As<IAddin>().SingleInstance();
        }

        //
        // Register global singletons here...
        //

        builder.RegisterType<DefaultEventBusService>()
            .As<IEventBusService>()
            .SingleInstance();

        //
        // Managers
        //
        builder.RegisterType<AnalyticsManager>()
            .As<IAnalyticsManager>()
            .AutoActivate()
            .SingleInstance();

        // AutoActivate makes Autofac construct the manager as soon as the container is built, so
        // work done in its constructor happens without any resolve. Managers without AutoActivate,
        // such as AgentManager below, are created on first resolve.
        builder.RegisterType<ExtensibilityManager>()
            .As<IExtensibilityManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<ProductUpdateManager>()
            .As<IProductUpdateManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<AgentManager>()
            .As<IAgentManager>()
            .SingleInstance();

        builder.RegisterType<DeviceHubManager>()
            .As<IDeviceHubManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<PreferencesManager>()
            .As<IPreferencesManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<MergedCallHubManager>()
            .As<IMergedCallHubManager>()
            .SingleInstance();

        builder.RegisterType<AgentManager>()
            .As<IAgentManager>()
            .SingleInstance();

        builder.RegisterType<FavouritesManager>()
            .As<IFavouritesManager>()
            .SingleInstance();

        builder.RegisterType<NotificationManager>()
            .As<INotificationManager>()
            .SingleInstance();

        builder.RegisterType<LoggingManager>()
            .As<ILoggingManager>()
            .SingleInstance();

        builder.RegisterType<CallHistoryManager>()
            .As<ICallHistoryManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<PeerHubManager>()
            .As<IPeerHubManager>()
            .SingleInstance();

        builder.RegisterType<ConfigManager>()
            .As<IConfigManager>()
            .SingleInstance();

        builder.RegisterType<RecentCallsManager>()
            .As<IRecentCallsManager>()
            .SingleInstance();

        builder.RegisterType<AddinManager>()
            .As<IAddinManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<CrmAddinManager>()
            .As<ICrmAddinManager>()
            .AutoActivate()
            .SingleInstance();

        builder.RegisterType<ProfileSettingsManager>()
            .As<IProfileSettingsManager>()
            .SingleInstance();

        builder.RegisterType<DiscoveryManager>()
            .As<IDiscoveryManager>()
            .SingleInstance();

        // The older version's settings are imported from the manager's own subscriptions (discovery, peers, login).
        builder.RegisterType<ImportV3Manager>()
            .As<IImportV3Manager>()
            .AutoActivate()
            .SingleInstance();

        //
        // Providers
        //
        foreach (var type in Providers)
        {
            // AsImplementedInterfaces exposes each provider under every interface it implements,
            // and SingleInstance makes all of those interfaces share one object.
            builder.RegisterType(type)
                .AsImplementedInterfaces()
                .SingleInstance();
        }

        //
        // UC.Domain.UcSession
        //
        builder.RegisterType<UcSession>()
            .AsSelf()
            .SingleInstance();

        //
        // UC.AddinHost.DefaultAddinHost
        //
        builder.RegisterType<DefaultAddinHost>()
            .AsSelf()
            .As<IAddinHost>()
            .SingleInstance();

        //
        // UC.Common.Core discovery service
        //
        builder.RegisterType<EncryptedDefaultDiscoveryServiceWithFallback>()
            .As<IDiscoveryService>()
            .SingleInstance();

        //
        // UC.Cloud.Azure
        //
        builder.RegisterType<AzureCloudService>()
            .As<ICloudService>()
            .SingleInstance();

        // The flag chooses the cache persistence: DefaultCachePersistence when true, otherwise
        // SQLite persistence placed under the app data folder, which the lambda reads at first
        // resolve.
        if (UcEnvironment.IsMemoryCache)
        {
            builder.RegisterType<DefaultCachePersistence>()
                .As<ICachePersisitence>()
                .SingleInstance();
        }
        else
        {
            builder.Register(c => new SqliteCrmCachePersistence(Platform.Current.IntegratorAppDataFolder))
                .As<ICachePersisitence>()
                .SingleInstance();
        }
    }
}
