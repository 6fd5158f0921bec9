/*
 * Starts the WinForms application. It installs an assembly resolver, sets the visual-style
 * defaults, registers the platform, and then runs MainForm until the form closes. The resolver
 * looks for a missing assembly as "<simple name>.dll" in the folder of the assembly that asked for
 * it. Each answer is cached under the full requested name, including lookups that found no file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using IXRIRIX.Common.Platform;

namespace CrmAddins.Telleren
{
    static class Program
    {
        /// <summary>
        /// Folder of the entry executable, computed once when the type is initialized.
        /// </summary>
        internal static string EntryDirectory { get; } = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// A null value records a lookup that found no file, so that name is answered from the
        /// cache without checking the disk again. No locking is used.
        /// </summary>
        private static readonly Dictionary<string, Assembly> _resolvedAssemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Hooked before MainForm or the platform types are created, so assemblies they pull in
            // can already be resolved.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveAny);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Constructed only for its constructor's call to Platform.Initialize. It runs before
            // MainForm is created, so the form starts with the platform already set.
            new PlatformLoader();
            using (var f = new MainForm())
            {
                Application.Run(f);
            }
        }

        #region Assembly resolution

        private static Assembly AssemblyResolveAny(object sender, ResolveEventArgs args)
        {
            try
            {
                if (_resolvedAssemblies.ContainsKey(args.Name) == false)
                {
                    var name = new AssemblyName(args.Name).Name + ".dll";
                    var requestingLocation = args.RequestingAssembly?.Location;
                    var requestingDir = Path.GetDirectoryName(string.IsNullOrEmpty(requestingLocation) ? Assembly.GetExecutingAssembly().Location : requestingLocation);

                    var path = Path.Combine(requestingDir, name);

                    // LoadFile loads from that exact path. When the file is absent, null is cached
                    // and returned, which leaves the load failing for the runtime.
                    _resolvedAssemblies[args.Name] = File.Exists(path) ? Assembly.LoadFile(path) : null;
                    Console.WriteLine($"Resolved '{args.Name}' from '{path}' as: {_resolvedAssemblies[args.Name]?.FullName ?? "<null>"}");
                }

                return _resolvedAssemblies[args.Name];
            }
            catch (Exception ex)
            {
                // Nothing is cached on this path, so a later request for the same name tries
                // again.
                Console.WriteLine(ex);
                Console.WriteLine();
                Console.WriteLine($"Failed to resolve assembly '{args.Name}' for '{args.RequestingAssembly?.Location}'");

                return null;
            }
        }

        #endregion

        #region Platform Initialization

        /// <summary>
        /// Instances of this class will register the available platforms and capabilities
        /// during instantiation. 
        /// </summary>
        private class PlatformLoader
        {
            internal PlatformLoader()
            {
                Platform.Initialize(new TellerenPlatform());
            }
        }

        #endregion
    }
}
