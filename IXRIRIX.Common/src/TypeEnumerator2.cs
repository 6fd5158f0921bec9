using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Common
{
    // Finds the program's plug-in types (devices, CRM add-ins, add-ins, config fragments, providers)
    // in the assemblies of the app folder, its "Plus Addins" folder and any extra folders.
    public static class TypeEnumerator2
    {
        public class DeviceEntry
        {
            public Type Type { get; set; }

            public DeviceType DeviceType { get; set; }
        }

        public class CrmAddinEntry
        {
            public Type Type { get; set; }

            public CrmAddinInfo Info { get; set; }
        }

        public class AddinEntry
        {
            public Type Type { get; set; }
        }

        public class ConfigFragmentEntry
        {
            public Type Type { get; set; }

            public ConfigFragmentAttribute FragmentDescription { get; set; }
        }

        public static DeviceEntry[] Devices { get; private set; } = new DeviceEntry[0];

        public static CrmAddinEntry[] CrmAddins { get; private set; } = new CrmAddinEntry[0];

        public static AddinEntry[] Addins { get; private set; } = new AddinEntry[0];

        public static ConfigFragmentEntry[] ConfigFragments { get; private set; } = new ConfigFragmentEntry[0];

        public static Type[] Providers { get; private set; } = new Type[0];

        public static void Initialize(params string[] extraFolders)
        {
            var appFolder = AppDomain.CurrentDomain.BaseDirectory;
            var folders = new[] { appFolder, Path.Combine(appFolder, "Plus Addins") }
                .Concat(extraFolders ?? new string[0])
                .Where(w => !string.IsNullOrEmpty(w) && Directory.Exists(w))
                .Distinct(StringComparer.OrdinalIgnoreCase);

            var assemblies = new HashSet<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(w => !w.IsDynamic));
            foreach (var file in folders.SelectMany(f => Directory.EnumerateFiles(f, "*.dll")))
            {
                try
                {
                    assemblies.Add(Assembly.LoadFrom(file));
                }
                catch (Exception e)
                {
                    // Native libraries and broken files are not .NET assemblies; they are skipped.
                    Logger.Debug($"Skipping {file}: {e.Message}");
                }
            }

            var types = assemblies.SelectMany(GetTypes).Where(t => t.IsClass && !t.IsAbstract).Distinct().ToArray();

            Devices = types.Where(t => typeof(IDevice).IsAssignableFrom(t))
                .Select(t => new { t, a = t.GetCustomAttribute<DeviceDescriptionAttribute>() })
                .Where(w => w.a != null)
                .Select(s => new DeviceEntry { Type = s.t, DeviceType = s.a.DeviceType })
                .ToArray();
            CrmAddins = types.Where(t => typeof(ICrmAddin).IsAssignableFrom(t) && t.GetCustomAttribute<CrmAddinDescriptionAttribute>() != null)
                .Select(t => new CrmAddinEntry { Type = t, Info = new CrmAddinInfo(new CrmAddinType(t)) })
                .ToArray();
            Addins = types.Where(t => typeof(IAddin).IsAssignableFrom(t) && t.GetCustomAttribute<AddinDescriptionAttribute>() != null)
                .Select(t => new AddinEntry { Type = t })
                .ToArray();
            ConfigFragments = types.Where(t => typeof(IFragment).IsAssignableFrom(t))
                .Select(t => new ConfigFragmentEntry { Type = t, FragmentDescription = t.GetCustomAttribute<ConfigFragmentAttribute>() })
                .Where(w => w.FragmentDescription != null)
                .ToArray();
            Providers = types.Where(t => typeof(IProvider).IsAssignableFrom(t)).ToArray();
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types whose dependencies are missing are left out; the rest stay usable.
                return e.Types.Where(w => w != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }
    }
}
