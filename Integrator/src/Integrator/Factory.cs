/*
 * Creates devices, views, fragment presenters, config fragments and CRM add-ins by resolving them
 * from one Autofac lifetime scope, picking each component by key, name, type or constructor
 * parameter. The constructor scans the scope's registrations once and records each
 * IFragmentPresenter<> implementation as a pair of handled fragment type and presenter type.
 * CreateFragmentPresenters then only filters that fixed list and resolves each match with the
 * parent presenter injected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using CrmAddin.Legacy;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;

namespace Integrator
{
    public class Factory : IDeviceFactory, IViewFactory, IPresenterFactory, ICrmAddinFactory
    {
        private readonly ILifetimeScope _lifetimeScope;

        private readonly List<Tuple<Type, Type>> _fragmentPresenters = new List<Tuple<Type, Type>>();

        public Factory(ILifetimeScope container)
        {
            _lifetimeScope = container;

            // Each registration's concrete (limit) type is tested, so a presenter registered only
            // under an interface is still found by its implementation type.
            var targetTypes = container.ComponentRegistry.Registrations.Select(s => s.Activator.LimitType).Where(w => w.IsTheGenericType(typeof(IFragmentPresenter<>)));
            foreach (var type in targetTypes)
            {
                var genericArgs = type.GetGenericArgumentsEx(typeof(IFragmentPresenter<>));
                _fragmentPresenters.Add(new Tuple<Type, Type>(genericArgs[0], type));
            }
        }

        public IDevice CreateDeviceByType(DeviceType dt)
            => _lifetimeScope.ResolveKeyed<IDevice>(dt);

        public IView CreateView(string role)
            => _lifetimeScope.ResolveNamed<IView>(role);

        /// <summary>
        /// Autofac stores ResolveNamed names as KeyedService keys, so this finds the type that
        /// CreateView(role) would build; First throws InvalidOperationException when no
        /// registration has that key.
        /// </summary>
        public Type GetViewTypeByRole(string role)
            => _lifetimeScope.ComponentRegistry.Registrations.First(f => f.Services.OfType<KeyedService>().Any(a => a.ServiceKey.Equals(role))).Activator.LimitType;

        public IView CreateView(Type type)
            => (IView)_lifetimeScope.Resolve(type);

        public T CreateView<T>() where T : IView
            => _lifetimeScope.Resolve<T>();

        /// <summary>
        /// A pair matches when the fragment type is its handled type or derives from it, so a
        /// presenter for a base fragment type also serves subclasses; with no match the result is
        /// an empty array.
        /// </summary>
        public IFragmentPresenter[] CreateFragmentPresenters(IViewPresenter parent, Type fragmentType)
            => _fragmentPresenters
                .Where(w => w.Item1.IsAssignableFrom(fragmentType))
                .Select(s => (IFragmentPresenter)_lifetimeScope.Resolve(s.Item2, new TypedParameter(typeof(IViewPresenter), parent)))
                .ToArray();

        public IFragment CreateConfigFragment(ConfigFragmentType configElementType)
            => _lifetimeScope.ResolveKeyed<IFragment>(configElementType);

        /// <summary>
        /// The id is passed by parameter name, so the add-in's constructor parameter must be called
        /// id.
        /// </summary>
        public ICrmAddin CreateCrmAddin(Type addinType, string id)
             => (ICrmAddin)_lifetimeScope.Resolve(addinType, new NamedParameter("id", id));

        public ICrmAddin CreateLegacyCrmAddin(CrmAddinType infoType, string addinId)
             => _lifetimeScope.Resolve<LegacyAddin>(new TypedParameter(typeof(CrmAddinType), infoType), new NamedParameter("id", addinId));
    }
}
