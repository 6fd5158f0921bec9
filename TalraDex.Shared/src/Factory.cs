/*
 * Implements the device, view, presenter and CRM addin factory interfaces over one Autofac
 * lifetime scope, so every object it creates comes from that scope and its registrations. Devices
 * are resolved by DeviceType key, views by role name or type, and config fragments by
 * ConfigFragmentType key. CRM addins are resolved by type with an id argument. Construction scans
 * the registrations once for IFragmentPresenter<> implementations and caches them, so
 * CreateFragmentPresenters only filters that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;

namespace TalraDex.Shared;

public class Factory :
    IDeviceFactory,
    IViewFactory,
    IPresenterFactory,
    ICrmAddinFactory
{
    // We will have factory create all instances withing this life time scope.
    private readonly ILifetimeScope _lifetimeScope;
    /// <summary>
    /// Item1 is the fragment type taken from the generic argument; Item2 is the presenter type
    /// registered to handle it.
    /// </summary>
    private readonly List<Tuple<Type, Type>> _fragmentPresenters = [];

    public Factory(ILifetimeScope container)
    {
        _lifetimeScope = container;

        // Build a list of IFragmentPresenter<> implementations registered in Ioc
        foreach (var t in container.ComponentRegistry.Registrations
                     .Select(s => s.Activator.LimitType)
                     .Where(w => w.IsTheGenericType(typeof(IFragmentPresenter<>))))
        {
            // Only the first generic argument is kept as the fragment type the presenter handles.
            var genericDef = t.GetGenericArgumentsEx(typeof(IFragmentPresenter<>));
            _fragmentPresenters.Add(new(genericDef[0], t));
        }
    }

    public IDevice CreateDeviceByType(DeviceType dt)
    {
        // Autofac throws when no registration carries this key, so every DeviceType passed here
        // needs a device registered in BuildRootContainer.
        return _lifetimeScope.ResolveKeyed<IDevice>(dt);
    }

    public IView CreateView(string role)
    {
        return _lifetimeScope.ResolveNamed<IView>(role);
    }

    public Type GetViewTypeByRole(string role)
    {
        // Last throws if no registration has a keyed service whose key equals the role; a later (platform) registration wins, as in ResolveNamed.
        return _lifetimeScope.ComponentRegistry.Registrations
            .Last(f => f.Services.OfType<KeyedService>().Any(a => a.ServiceKey.Equals(role)))
            .Activator.LimitType;
    }

    public IView CreateView(Type type)
    {
        // A registered type that is not an IView makes the cast throw InvalidCastException.
        return (IView)_lifetimeScope.Resolve(type);
    }

    public T CreateView<T>() where T : IView
    {
        return _lifetimeScope.Resolve<T>();
    }

    public IFragmentPresenter[] CreateFragmentPresenters(IViewPresenter parent, Type fragmentType)
    {
        // IsAssignableFrom lets a presenter registered for a base fragment type also match derived
        // fragments, so one fragment can get several presenters, or an empty array if none match.
        // The TypedParameter hands parent to each presenter's constructor.
        return _fragmentPresenters.Where(w => w.Item1.IsAssignableFrom(fragmentType))
            .Select(s => (IFragmentPresenter)_lifetimeScope.Resolve(s.Item2, new TypedParameter(typeof(IViewPresenter), parent)))
            .ToArray();
    }

    public IFragment CreateConfigFragment(ConfigFragmentType configElementType)
    {
        return _lifetimeScope.ResolveKeyed<IFragment>(configElementType);
    }

    public ICrmAddin CreateCrmAddin(Type addinType, string id)
    {
        // NamedParameter binds id to a constructor parameter named "id"; the addin type must be
        // registered AsSelf, as BuildRootContainer does.
        return (ICrmAddin)_lifetimeScope.Resolve(addinType, new NamedParameter("id", id));
    }
}
